/*
 * Tests AssetBundleManager on the resources folder and on zip archives saved under the persistent
 * data path: assets picked by type and by a name prefix, and the map of skin thumbnails that
 * GetScreenshots builds from both sources.
 */
using System.IO;
using System.IO.Compression;
using System.Linq;
using UnityEngine;
using Xunit;

public class AssetBundleManagerTests : EngineTest
{
    [Fact]
    public void ResourcesAreFilteredByTypeAndNamePrefix()
    {
        var abm = new AssetBundleManager();
        abm.Load("skin/country");
        // THUMB in capitals still matches the lowercase thumb_ names, while asking for AudioClip
        // under the same prefix gives nothing.
        Assert.Equal(new[] { "thumb_Country_1", "thumb_Country_2", "thumb_Country_3" }, abm.LoadByType<Texture2D>("THUMB").Select(t => t.name));
        Assert.Empty(abm.LoadByType<AudioClip>("thumb"));

        abm.LoadAllFromBundle();
        var thumbs = abm.GetDictionaryByType<Texture2D>("skin/country", "thumb_");
        Assert.Equal(new[] { "thumb_Country_1", "thumb_Country_2", "thumb_Country_3" }, thumbs.Keys.OrderBy(k => k));
        Assert.DoesNotContain(abm.GetDictionaryByType<Texture2D>("skin/country", "rails_").Keys, k => k.StartsWith("thumb"));
    }

    [Fact]
    public void ScreenshotsAreClonedFromResourcesAndSavedBundles()
    {
        string skinDir = Path.Combine(Application.persistentDataPath, "skin");
        Directory.CreateDirectory(skinDir);
        using (ZipArchive zip = ZipFile.Open(Path.Combine(skinDir, "moon"), ZipArchiveMode.Create))
        {
            zip.CreateEntryFromFile(Path.Combine(Resources.Root, "skin", "country", "thumb_Country_1.png"), "thumb_Moon_1.png");
            // A text entry whose name starts with thumbs sits in the archive; the count of 10
            // below expects it not to be taken as a thumbnail.
            using (StreamWriter credits = new StreamWriter(zip.CreateEntry("thumbs.txt").Open())) credits.Write("not a thumb");
        }

        var shots = new AssetBundleManager().GetScreenshots("skin");
        Assert.Contains("thumb_Moon_1", shots.Keys);
        Assert.Contains("thumb_Desert_3", shots.Keys);
        Assert.Equal(10, shots.Count);
        Assert.All(shots, s => Assert.Equal(s.Key, s.Value.name));
        // The map holds copies, not the texture Resources.Load returns.
        Assert.NotSame(Resources.Load<Texture2D>("skin/country/thumb_Country_1"), shots["thumb_Country_1"]);

        // A saved bundle named like a built-in skin takes its place.
        using (ZipArchive zip = ZipFile.Open(Path.Combine(skinDir, "ice"), ZipArchiveMode.Create))
            zip.CreateEntryFromFile(Path.Combine(Resources.Root, "skin", "ice", "thumb_Ice_1.png"), "thumb_Ice_1.png");
        // A saved one-thumb ice bundle takes the count from 10 to 8, so the built-in ice skin it
        // replaces brought three thumbs.
        Assert.Equal(8, new AssetBundleManager().GetScreenshots("skin").Count);
    }
}
