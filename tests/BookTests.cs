using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using State = ApplicationManager.ApplicationState;

// Issue 9: the colouring books (EvmevanManager): the stock and user manifests, books, pages, My Stuff, help,
// intro, privacy policy and purchases, run through the booted app.
public class BookTests
{
	static ApplicationManager Boot()
	{
		ApplicationManager app = AppScene.Create(true);
		Assert.True(EngineLoop.RunUntil(() => app.State == State.Menu, 15f));
		return app;
	}

	static EvmevanPageItem Page(string bookID, string itemID)
	{
		return EvmevanManager.Instance.Manifest.BookDataList.First(b => b.bookID == bookID).evmevanItemIDs.First(p => p.ItemID == itemID);
	}

	static string ManifestFile
	{
		get { return Path.Combine(Application.persistentDataPath, "EvmevanBook", "manifest.json"); }
	}

	[Fact]
	public void TheUserManifestSurvivesARestartEncrypted()
	{
		AppScene.Prepare();
		Boot();
		Assert.False(Page("OceanFriends", "OceanFriends_p1").IsUnlocked);
		EvmevanManager.Instance.Manifest.UnlockBookItems("OceanFriends");
		AppScene.End();

		string saved = File.ReadAllText(ManifestFile);
		Assert.DoesNotContain("OceanFriends", saved);
		Boot();
		Assert.True(Page("OceanFriends", "OceanFriends_p1").IsUnlocked);
		Assert.True(EvmevanManager.Instance.Manifest.PurchasableDataList.First(p => p.bookID == "OceanFriends").isPurchased);
		AppScene.End();
	}

	// An older, unencrypted manifest keeps the user's character and gains the stock books it lacks; it is
	// saved encrypted again.
	[Fact]
	public void APlainOlderManifestIsReadAndMergedWithTheStock()
	{
		AppScene.Prepare();
		Directory.CreateDirectory(Path.GetDirectoryName(ManifestFile));
		File.WriteAllText(ManifestFile, "{\"manifestVersionCode\": 0, \"savedCharacters\": [{\"characterName\": \"Fox\", \"bookID\": \"EnchantedForest\", \"targetID\": \"EnchantedForest_p1\"}]," +
			"\"bookDataList\": [{\"bookID\": \"EnchantedForest\", \"evmevanItemIDs\": [{\"itemID\": \"EnchantedForest_p1\", \"isUnlocked\": true, \"cpiFilePath\": \"old\"}]}]}");
		Boot();
		Assert.True(EngineLoop.RunUntil(() => AppScene.Log.ToString().Contains("Finished Updating Manifest"), 5f));

		EvmevanManifest manifest = EvmevanManager.Instance.Manifest;
		Assert.Equal("Fox", manifest.SavedCharacters.Single().CharacterName);
		Assert.Equal(new[] { "EnchantedForest", "ColorAlive", "OceanFriends" }, manifest.BookDataList.Select(b => b.bookID));
		Assert.Equal("#ContentBase/books/EnchantedForest_p1.png", Page("EnchantedForest", "EnchantedForest_p1").cpiFilePath);
		Assert.DoesNotContain("Fox", File.ReadAllText(ManifestFile));
		AppScene.End();
	}
}
