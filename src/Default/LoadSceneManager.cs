/*
 * Boot step: Start initializes saved preferences, player data, and the weapon and tank lists in
 * that order. It then counts and reports a new session. Finally it loads "Game" when
 * Tutorial_State is 0 or missing, and "Menu" otherwise.
 */
using System.Collections.Generic;
using Data;
using Dordevel;
using UnityEngine;

namespace Default
{
    public class LoadSceneManager : MonoBehaviour
    {
        int loadedCounter;

        void Start()
        {
            SavePrefs.Init();
            Data.PlayerInfo.Initializer.Init("123");
            WeaponList.Init();
            TanksList.Init();

            LoadHangar(); 
        }

        private void LoadHangar()
        {
            // The counter is incremented before it is read, so the reported Num includes the
            // current session.
            Data.PlayerInfo.User.Current.UserInfo.Statistics.Add(Data.PlayerInfo.UserInfo.StatisticsInfo.ParamType.Session, 1);
            Data.PlayerInfo.User.Current.UserInfo.Statistics.SetAnaliticsProperties();
            IDordevel eventServise = DordevelLocator.getPlugin();
            eventServise.SendSessionStart(new Dictionary<string, object>()
            {
                {"Num", Data.PlayerInfo.User.Current.UserInfo.Statistics.Get(Data.PlayerInfo.UserInfo.StatisticsInfo.ParamType.Session)}
            });

            if (SavePrefs.GetInt("Tutorial_State", 0) == 0)
            {
                LoadLevel.Show("Game");
            }
            else
            {
                LoadLevel.Show("Menu");
            }
        }
    }
}
