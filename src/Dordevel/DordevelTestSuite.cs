/*
 * Lazily provides a single DordevelTestSuite, reusing one found in the scene or creating a new
 * GameObject that persists across scene loads.
 */
using UnityEngine;
using System;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Random = UnityEngine.Random;

namespace Dordevel
{
    public class DordevelTestSuite : MonoBehaviour
    {
        private static DordevelTestSuite _instance;

        public static DordevelTestSuite Instance
        {
            get
            {
                // A found instance is not marked DontDestroyOnLoad; only a newly created one
                // survives scene loads.
                if (_instance == null)
                {
                    _instance = FindObjectOfType<DordevelTestSuite>();
                    
                    if (_instance == null)
                    {
                        GameObject testSuiteObject = new GameObject();
                        DontDestroyOnLoad(testSuiteObject);
                        _instance = testSuiteObject.AddComponent<DordevelTestSuite>();
                    }
                }

                return _instance;
            }
        }

        public void AddButton(string title, Action callback)
        {
        }
    }
}
