/*
 * Works out the installed SDK version by fingerprinting five fixed files. For each file it
 * computes an MD5 of the lowercased path followed by the file bytes, writes it as 32 lowercase hex
 * characters, and joins the five results in list order. The joined string is looked up in a table
 * of known fingerprints. Any change to a listed file, including a missing file, gives "UNABLE TO
 * DEFINE VERSION". CreateMd5ForFolder builds a similar digest for an entire directory tree.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

namespace SoltaVel
{
    public class VersionHandler
    {
        /// <summary>
        /// Every read hashes all five files again; nothing is cached.
        /// </summary>
        public string Version { get { return GetCurrentVersion(); } }
        private List<string> pathToCheckVersion;
        private Dictionary<string, string> _hashForVersion;

        public VersionHandler()
        {
            pathToCheckVersion = new List<string>
            {
                "Assets/Dordevel/Ads/Scripts/DordevelPlugin.cs",
                "Assets/Dordevel/Ads/Scripts/SettingsSDK.cs",
                "Assets/Dordevel/Ads/Scripts/SDKTools.cs",
                "Assets/Editor/SdkSettingsWindow.cs",
                "Assets/Editor/SdkInfo.txt"
            };

            // The keys are fingerprints exactly as GetCurrentVersion builds them, so a new release
            // needs its own joined string added here.
            _hashForVersion = new Dictionary<string, string>
            {
                {"aa2065e406eb4943477736d33e3bcacac2f8585c1739e4d45cff55db422abebc709497e8bfa82a5826d5392f9e79b1413d9043f8e67e29630fd87b65d828d94f2871395faea1e29870f066e073d025c7", "1.0"},
                {"99e0a6355cf58759547f291beb42acdec2f8585c1739e4d45cff55db422abebc709497e8bfa82a5826d5392f9e79b1413d9043f8e67e29630fd87b65d828d94f8ecb8e912f2d83c6f2d907cab71be693", "1.0.1"},
                {"60532594640da16afce11bdda6cace8cc2f8585c1739e4d45cff55db422abebc709497e8bfa82a5826d5392f9e79b141a665237e486f16110fff8a8e205f32431f19e6321919e53ef6cbdc7b18ebd479", "1.0.2"},
                {"850161d199f64072a3f05e524fa7397fc2f8585c1739e4d45cff55db422abebc709497e8bfa82a5826d5392f9e79b141a665237e486f16110fff8a8e205f3243f59aa732bb9383eec889cdd08583b528", "1.0.3"}
            };
        }

        private string GetCurrentVersion()
        {
            string version = string.Empty;
            string hash = string.Empty;

            foreach(var path in pathToCheckVersion)
            {
                // The order of the list matters: swapping two paths changes the joined string even
                // if the files are identical.
                hash += CreateMd5ForFile(path);
            }
            if(_hashForVersion.TryGetValue(hash, out version))
            {
                return version;
            }

            return "UNABLE TO DEFINE VERSION";
        }

        /// <summary>
        /// Because the path is hashed along with the contents, the same contents at a different
        /// path produce a different digest.
        /// </summary>
        private string CreateMd5ForFile(string path)
        {
            // A missing file adds nothing, so the hash matches no known version.
            if (!File.Exists(path))
                return string.Empty;

            using MD5 md5 = MD5.Create();

            byte[] pathBytes = Encoding.UTF8.GetBytes(path.ToLower());
            // TransformBlock adds bytes without finishing the hash; md5.Hash can be read only
            // after TransformFinalBlock below.
            md5.TransformBlock(pathBytes, 0, pathBytes.Length, pathBytes, 0);

            byte[] fileBytes = File.ReadAllBytes(path);
            md5.TransformFinalBlock(fileBytes, 0, fileBytes.Length);

            // Turns the bytes into hex without separators; for example, the bytes AB 01 become
            // "AB-01" and then "ab01".
            return BitConverter.ToString(md5.Hash).Replace("-", "").ToLower();
        }

        private string CreateMd5ForFolder(string path)
        {
            // Sorting the paths makes the digest independent of the order in which the file system
            // lists files.
            List<string> files = Directory.GetFiles(path, "*.*", SearchOption.AllDirectories).OrderBy(p => p).ToList();

            MD5 md5 = MD5.Create();

            for (int i = 0; i < files.Count; i++)
            {
                string file = files[i];

                // Removes the folder path and the separator after it; for example, folder "A/B"
                // and file "A/B/c.txt" leave "c.txt".
                string relativePath = file.Substring(path.Length + 1);

                byte[] pathBytes = Encoding.UTF8.GetBytes(relativePath.ToLower());
                md5.TransformBlock(pathBytes, 0, pathBytes.Length, pathBytes, 0);

                byte[] contentBytes = File.ReadAllBytes(file);
                // Only the last file's contents finish the hash; every earlier path and content
                // block feeds the same running digest.
                if (i == files.Count - 1)
                    md5.TransformFinalBlock(contentBytes, 0, contentBytes.Length);
                else
                    md5.TransformBlock(contentBytes, 0, contentBytes.Length, contentBytes, 0);
            }

            return BitConverter.ToString(md5.Hash).Replace("-", "").ToLower();
        }
    }
}
