/*
 * Parses token JSON from the settings store into global params and per-platform BundleData
 * entries, and looks up token values by name. Lookups go through the static CurrentInstance:
 * GetTokenByName checks the current platform's tokens first, then the global params, and returns
 * "" when neither holds a non-null value. ParseJSON builds an instance but does not assign it to
 * CurrentInstance.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using IDCheckerInternalDordevel;
using Dordevel.IDChecker;
using Dordevel.Ads;

namespace IDCheckerInternalDordevel
{
    public class TokenInformation
    {
        private static TokenInformation instance;
        public static TokenInformation CurrentInstance
        {
            get
            {
                return instance;
            }
            set
            {
                instance = value;
            }
        }

        /// <summary>
        /// Returns null after logging an error when the stored JSON is empty. Otherwise it returns
        /// ParseJSON's result, which is also null when the JSON has an "error" key.
        /// </summary>
        public static TokenInformation Read()
        {
            var content = DordevelIDSettings.Instance.JsonString;
            if (content == "")
            {
                Debug.LogError("Local Token values could not be deserialized. Ad values can't be initialized");
                return null;
            }

            return ParseJSON(content);
        }

        public string JSON;

        public List<BundleData> Data;
        public Dictionary<string, object> Params;

        public static TokenInformation ParseJSON(string json)
        {
            Debug.Log("TokenInformation ParseJSON");

            // The string is passed to SetJSON before it is parsed, so a response that carries an
            // "error" key is handed to it too.
            DordevelIDSettings.Instance.SetJSON(json);

            var data = Json.Deserialize(json) as Dictionary<string, object>;

            if (data.ContainsKey("error")) return null;

            var tokenInformation = new TokenInformation();

            tokenInformation.JSON = json;
            // A missing or non-dictionary "params" becomes an empty dictionary, so Params is never
            // null on a returned instance.
            if (data.ContainsKey("params") == false)
            {
                tokenInformation.Params = new Dictionary<string, object>();
            }
            else
            {
                var tokenParamsDictionary = data["params"] as Dictionary<string, object>;
                if (tokenParamsDictionary == null)
                {
                    tokenInformation.Params = new Dictionary<string, object>();
                }
                else
                {
                    tokenInformation.Params = tokenParamsDictionary;
                }
            }

            // "platforms" must be present and be a list; each element becomes a BundleData, in
            // order.
            List<object> platformsData = data["platforms"] as List<object>;

            tokenInformation.Data = new List<BundleData>();
            foreach (object platform in platformsData)
            {
                tokenInformation.Data.Add(new BundleData(platform));
            }

            return tokenInformation;
        }

        public static string GetTokenByName(string name)
        {
            // The name is lowercased, so keys in the data must be lowercase to match, e.g.
            // "Banner" looks up "banner". Values are trimmed before they are returned.
            name = name.ToLower();

            BundleData bundleData = GetBundleData();
            if (bundleData != null && bundleData.Tokens != null)
            {
                if (bundleData.Tokens.ContainsKey(name))
                {
                    var result = bundleData.Tokens[name];
                    if(result != null)
                    {
                        return result.ToString().Trim();
                    }
                }
            }

            // This fallback reads CurrentInstance directly, so it needs an instance to be set.
            if (CurrentInstance.Params != null)
            {
                if (CurrentInstance.Params.ContainsKey(name))
                {
                    var result = CurrentInstance.Params[name];
                    if (result != null)
                    {
                        return result.ToString().Trim();
                    }
                }
            }

            return "";
        }

        public static string GetTokenByName(TokenType type)
        {
            return GetTokenByName(type.ToString().ToLower());
        }

        /// <summary>
        /// Returns the first entry whose IsCurrentPlatform is true, or null when none matches.
        /// </summary>
        public static BundleData GetBundleData()
        {
            if(CurrentInstance == null) {
                DordevelIDChecker.InitializeLocalTokenStorage();
            }

            foreach (var bundleData in CurrentInstance.Data)
            {
                if (bundleData.IsCurrentPlatform)
                {
                    return bundleData;
                }
            }

            return null;
        }
    }
}
