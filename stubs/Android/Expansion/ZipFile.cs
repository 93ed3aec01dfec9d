// Stand-in for the APK expansion zip library (Google.Android.Vending.Expansion.ZipFile): the OBB zips read with System.IO.Compression.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Content.Res;

namespace Google.Android.Vending.Expansion.ZipFile
{
    public partial class ZipResourceFile : Java.Lang.Object
    {
        readonly List<string> zipFiles = new List<string>();

        public ZipResourceFile(string zipFileName)
        {
            AddPatchFile(zipFileName);
        }

        internal void AddPatchFile(string zipFileName)
        {
            zipFiles.Add(zipFileName);
        }

        /// <summary>The zip (the last patch first) that holds the entry, or null.</summary>
        string Find(string assetPath, out long length)
        {
            foreach (string zipFile in Enumerable.Reverse(zipFiles))
            {
                // Each lookup reopens the zips, newest patch first, where the library indexes
                // their entries once as each file is added.
                using (ZipArchive archive = System.IO.Compression.ZipFile.OpenRead(zipFile))
                {
                    ZipArchiveEntry entry = archive.GetEntry(assetPath);
                    if (entry != null)
                    {
                        length = entry.Length;
                        return zipFile;
                    }
                }
            }
            length = 0;
            return null;
        }

        static System.IO.Stream Read(string zipFile, string assetPath)
        {
            using (ZipArchive archive = System.IO.Compression.ZipFile.OpenRead(zipFile))
            using (System.IO.Stream entry = archive.GetEntry(assetPath).Open())
            {
                var bytes = new MemoryStream();
                entry.CopyTo(bytes);
                bytes.Position = 0;
                return bytes;
            }
        }

        public System.IO.Stream GetInputStream(string assetPath)
        {
            long length;
            string zipFile = Find(assetPath, out length);
            return zipFile == null ? null : Read(zipFile, assetPath);
        }

        public AssetFileDescriptor GetAssetFileDescriptor(string assetPath)
        {
            long length;
            string zipFile = Find(assetPath, out length);
            // The library returns a descriptor only for stored (uncompressed) entries and null for
            // compressed ones; this stub gives one for any entry and reads the entry fully into
            // memory when it is opened.
            return zipFile == null ? null : new AssetFileDescriptor(() => Read(zipFile, assetPath), length);
        }
    }

    public partial class APKExpansionSupport : Java.Lang.Object
    {
        public static string[] GetAPKExpansionFiles(Context ctx, int mainVersion, int patchVersion)
        {
            string packageName = ctx.PackageName;
            // Unlike the library, this does not first check that external storage is mounted.
            string expPath = Path.Combine(global::Android.OS.Environment.ExternalStorageDirectory.Path, "Android", "obb", packageName);
            var result = new List<string>();
            if (!Directory.Exists(expPath))
            {
                return new string[0];
            }
            if (mainVersion > 0)
            {
                string main = Path.Combine(expPath, "main." + mainVersion + "." + packageName + ".obb");
                if (File.Exists(main))
                {
                    result.Add(main);
                }
            }
            if (patchVersion > 0)
            {
                string patch = Path.Combine(expPath, "patch." + patchVersion + "." + packageName + ".obb");
                if (File.Exists(patch))
                {
                    result.Add(patch);
                }
            }
            return result.ToArray();
        }

        public static ZipResourceFile GetResourceZipFile(string[] expansionFiles)
        {
            ZipResourceFile apkExpansionFile = null;
            foreach (string expansionFilePath in expansionFiles)
            {
                if (apkExpansionFile == null)
                {
                    apkExpansionFile = new ZipResourceFile(expansionFilePath);
                }
                else
                {
                    apkExpansionFile.AddPatchFile(expansionFilePath);
                }
            }
            return apkExpansionFile;
        }

        public static ZipResourceFile GetAPKExpansionZipFile(Context ctx, int mainVersion, int patchVersion)
        {
            return GetResourceZipFile(GetAPKExpansionFiles(ctx, mainVersion, patchVersion));
        }
    }

    public abstract partial class APEZProvider : ContentProvider
    {
        ZipResourceFile apkExtensionFile;

        public abstract string Authority { get; }

        public override bool OnCreate()
        {
            return true;
        }

        ZipResourceFile ExpansionFile
        {
            get
            {
                if (apkExtensionFile == null)
                {
                    var metaData = GetType().GetCustomAttributes(typeof(MetaDataAttribute), true).Cast<MetaDataAttribute>().ToList();
                    int mainVersion = Convert.ToInt32(metaData.FirstOrDefault(m => m.Name == "mainVersion")?.Value ?? "0");
                    int patchVersion = Convert.ToInt32(metaData.FirstOrDefault(m => m.Name == "patchVersion")?.Value ?? "0");
                    apkExtensionFile = APKExpansionSupport.GetAPKExpansionZipFile(Context, mainVersion, patchVersion);
                }
                return apkExtensionFile;
            }
        }

        public override AssetFileDescriptor OpenAssetFile(global::Android.Net.Uri uri, string mode)
        {
            string path = uri.EncodedPath;
            if (path.StartsWith("/"))
            {
                path = path.Substring(1);
            }
            return ExpansionFile?.GetAssetFileDescriptor(global::Android.Net.Uri.Decode(path));
        }
    }
}
