/*
 * Keeps per-service keys as a JSON string on a ScriptableObject singleton. The singleton is loaded
 * from a Resources asset named DordevelCustomID, or created empty in memory if no such asset
 * exists. GetJSONDict parses the JSON on first use and caches the result. SetJSON replaces the
 * string and clears the cache, so the next read parses the new text. Each key property looks up
 * one fixed name in that dictionary and returns its ToString, or an empty string when the name is
 * missing or its value is null.
 */
using System.Collections.Generic;
using UnityEngine;
using IDCheckerInternalDordevel;
using Dordevel.Ads;

namespace SoltaVel
{
   public class DordevelCustomID : ScriptableObject
   {
      private const string CustomIDAssetName = "DordevelCustomID";
      private const string AssetPath = "Dordevel/Ads/Resources";
      private const string AssetExtension = ".asset";

      [SerializeField]
      public string JsonString = "";
      private Dictionary<string, object> jsonDictionary;

      private static DordevelCustomID instance;
      public static DordevelCustomID Instance
      {
         get
         {
            // Unity's == also treats a destroyed object as null, so a destroyed instance gets
            // loaded again here.
            if (instance == null)
            {
               instance = Resources.Load(CustomIDAssetName) as DordevelCustomID;
               if (instance == null)
               {
                  CreateNewInstance();
               }
            }

            return instance;
         }
      }

      public static void CreateNewInstance()
      {
         // The object made by CreateInstance exists only in memory; it is not saved as an asset.
         instance = CreateInstance<DordevelCustomID>();
      }

      /// <summary>
      /// This is an instance method, but it clears the shared static, so the next Instance access
      /// loads from Resources again.
      /// </summary>
      public void ResetInstance()
      {
         instance = null;
      }

      public void SetJSON(string json)
      {
         Debug.Log("DordevelCustomID SetJSON: " + json);
         JsonString = json;
         jsonDictionary = null;
      }

      public Dictionary<string, object> GetJSONDict()
      {
         if(jsonDictionary == null)
         {
            if(!string.IsNullOrEmpty(JsonString))
            {
               jsonDictionary = Json.Deserialize(JsonString) as Dictionary<string, object>;
            }
            else
            {
               // An empty string caches an empty dictionary, so every key property then returns an
               // empty string.
               jsonDictionary = new Dictionary<string, object>();
            }
         }

         return jsonDictionary;
      }

      public string kochavaKey
      {
         get
         {
            object key;
            // A missing name leaves key null, which becomes an empty string. A value that is not a
            // string comes back through ToString; for example, the number 5 returns "5".
            GetJSONDict().TryGetValue("Kochava", out key);
            if (key == null)
               key = string.Empty;
            return key.ToString();
         }
      }

      public string facebookKey
      {
         get
         {
            object key;
            GetJSONDict().TryGetValue("Facebook", out key);
            if (key == null)
               key = string.Empty;
            return key.ToString();
         }
      }

      public string TenjinKey
      {
         get 
         {
            object key;
            GetJSONDict().TryGetValue("Tenjin", out key);
            if (key == null)
               key = string.Empty;
            return key.ToString();
         }
      }

      /// <summary>
      /// The platform-specific Kochava keys use their own JSON names and never fall back to the
      /// plain "Kochava" entry.
      /// </summary>
      public string KochavaAndroidKey
      {
         get
         {
            object key;
            GetJSONDict().TryGetValue("Kochava_Android", out key);
            if (key == null)
               key = string.Empty;
            return key.ToString();
         }
      }
      public string KochavaIOSKey
      {
         get
         {
            object key;
            GetJSONDict().TryGetValue("Kochava_IOS", out key);
            if (key == null)
               key = string.Empty;
            return key.ToString();
         }
      }
      public string KochavaEditorKey
      {
         get
         {
            object key;
            GetJSONDict().TryGetValue("Kochava_Editor", out key);
            if (key == null)
               key = string.Empty;
            return key.ToString();
         }
      }
   }
}
