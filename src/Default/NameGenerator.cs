/*
 * Provides random display names. Players get "Player#" plus a random number, and bots get a random
 * line from the BotNames text asset loaded in Awake.
 */
using Dordevel.Helpers.Singletons;
using System.Text;
using UnityEngine;

namespace Default
{
    public class NameGenerator : SingletonBehaviour<NameGenerator>
    {
        private string[] botNames;

        protected override void Awake()
        {
            botNames = LoadNames("BotNames");
            base.Awake();
        }

        public string GetPlayerName()
        {
            var name = new StringBuilder();
            name.Append("Player#");
            // Integer Random.Range excludes the maximum, so the numbers run from 2759 to 98461.
            var playerNumber = Random.Range(2759, 98462);
            name.Append(playerNumber);
            for (int i = 0; i < name.Length; i++)
            {
                if (name[i] == '\r' || name[i] == '\t' || name[i] == '\n')
                {
                    name.Remove(i, 1);
                    i--;
                }
            }

            return name.ToString();
        }

        public string GetBotName()
        {
            return botNames[Random.Range(0, botNames.Length)];
        }

        public string[] LoadNames(string fileName)
        {
            var asset = Resources.Load<TextAsset>(fileName);
            // Splits on '\n' only, so lines from a file with Windows line endings keep a trailing
            // '\r'. Returns null when the asset is missing.
            if (asset != null)
                return asset.text.Split("\n"[0]);
            return null;
        }
    }
}
