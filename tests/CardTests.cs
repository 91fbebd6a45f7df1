/*
 * Each test drives the whole app through its scene and a Backend. It prepares the scene on the
 * backend's port, boots to the Menu state, and acts through clicks, camera targets and taps. It
 * then checks the CardManager columns or the carousel's card columns. Boot or BootToMainMenu must
 * run first, and AddFavouriteFromThePage and OpenTheCarousel both start from the main menu. Some
 * tests edit the backend's data files to steer what the app fetches, and each ends its scene with
 * AppScene.End inside the Backend's using block.
 */
using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using UI.Cards;
using UnityEngine;
using Vuforia;
using Xunit;
using State = ApplicationManager.ApplicationState;
using static UIScene;

// The cards (CardManager as UIData configures it from the configuration), on the backend stand-in's card stream.
public class CardTests
{
	static ApplicationManager Boot()
	{
		// With false, the configuration is downloaded from the backend, as the configuration tests
		// show; the 15 second wait fails the test rather than returning a half-started app.
		ApplicationManager app = AppScene.Create(false);
		Assert.True(EngineLoop.RunUntil(() => app.State == State.Menu, 15f));
		return app;
	}

	// The app with the scene's UI, through the splash to the main menu.
	static void BootToMainMenu()
	{
		// The flag is set before the scene exists, so the splash's start button must lead straight
		// to the standard menu.
		PlayerPrefs.SetInt(UIManager.INTRO_SHOWN_KEY, 1);
		AppScene.Create(false);
		UIScene.Create();
		Assert.True(Shows("Splash"));
		Assert.True(Click("Splash(Clone)/Start Button") && Shows("StandardMenu"));
	}

	// From the main menu, the book's first page before the camera: touching the favourite object its content
	// carries adds the page's experience card (the backend's card 101); the top menu goes back to the main menu.
	static void AddFavouriteFromThePage()
	{
		Assert.True(Click("StandardMenu(Clone)/Books Button") && Shows("BookSelect"));
		Assert.True(Click("BookSelect(Clone)/EnchantedForest Button") && Shows("AR"));
		CameraStandIn.ShowTarget("EnchantedForest_p1");
		Func<GameObject> favourite = () => GameObject.Find("Forest Friend/Favourite");
		// The tap only lands once the page's experience card is loaded and the favourite has its
		// TapRecognizer; tapping earlier would hit nothing and the wait for card 101 would time
		// out.
		Assert.True(EngineLoop.RunUntil(() => CardManager.experiences.cards.Count == 1 && favourite() != null && favourite().GetComponent<TapRecognizer>() != null, 10f));
		TouchStandIn.Tap(new Vector2(640f, 360f));
		Assert.True(EngineLoop.RunUntil(() => CardManager.favorites.cards.Any(card => card.ID == 101), 10f));
		CameraStandIn.HideAllTargets();
		Assert.True(Shows("AR") && Click("Top Menu(Clone)/Anchor/Standard Menu Button") && Shows("StandardMenu"));
	}

	static int[] Ids(UI.Cards.Columns.ColumnData column)
	{
		// The column's order is kept, so the equality checks below also check the order the cards
		// arrive in.
		return column.cards.Select(card => card.ID).ToArray();
	}

	[Fact]
	public void TheStreamFromTheBackendSplitsIntoItsColumns()
	{
		using (var backend = new Backend())
		{
			AppScene.Prepare(backend.Port);
			Boot();
			// The offers column filling shows the stream has been read. Cards 1, 2 and 3 then
			// split into discover (1 and 3) and offers (2, as an OfferCard), and favourites and
			// experiences stay empty because nothing was added.
			Assert.True(EngineLoop.RunUntil(() => CardManager.offers.cards.Count > 0, 10f));

			Assert.Equal(new[] { 1, 3 }, Ids(CardManager.discover));
			Assert.Equal(new[] { 2 }, Ids(CardManager.offers));
			Assert.IsType<OfferCard>(CardManager.offers.cards[0]);
			Assert.Empty(CardManager.favorites.cards);
			Assert.Empty(CardManager.experiences.cards);
			AppScene.End();
		}
	}

	[Fact]
	public void ACardAddedToTheFavouritesIsLoggedAndStaysAfterARestart()
	{
		using (var backend = new Backend())
		{
			AppScene.Prepare(backend.Port);
			BootToMainMenu();
			AddFavouriteFromThePage();
			// Each file in this folder is a JSON array of events, and card_id is compared as the
			// string "101".
			string received = Path.Combine(Path.GetDirectoryName(backend.Data), "received", "analytics");
			Func<bool> logged = () => Directory.Exists(received) && Directory.GetFiles(received).SelectMany(f => JArray.Parse(File.ReadAllText(f)))
				.Any(e => (string)e["event"] == "favorite" && (string)e["properties"]["card_id"] == "101");
			Assert.True(EngineLoop.RunUntil(logged, 10f));
			AppScene.End();

			// The second boot must bring back the favourite and its title from what the first run
			// stored, without another tap.
			Boot();
			Assert.Equal(new[] { 101 }, Ids(CardManager.favorites));
			Assert.Equal("Meet the Friend", CardManager.favorites.cards[0].Title);
			AppScene.End();
		}
	}

	[Fact]
	public void TheStreamIsFetchedAgainWhenConnectivityComesBack()
	{
		using (var backend = new Backend())
		{
			string stream = Path.Combine(backend.Data, "cards", "mobile_app", "1.json");
			// With the stream file renamed, the fetch returns no cards; the log line shows the
			// fetch finished before discover is checked empty.
			File.Move(stream, stream + ".off");
			Environment.SetEnvironmentVariable("STANDIN_PING_ADDRESS", "none");
			try
			{
				AppScene.Prepare(backend.Port);
				Boot();
				Assert.True(EngineLoop.RunUntil(() => AppScene.Log.ToString().Contains("Card Manager: Cards Returned"), 10f));
				Assert.Empty(CardManager.discover.cards);
				// The start's downloads may have reported connectivity by their rate; it comes back once it has gone.
				Assert.True(EngineLoop.RunUntil(() => IOManager.GetConnectivityStatus() == ConnectivityStatus.NoConnectivity, 10f));

				File.Move(stream + ".off", stream);
				Environment.SetEnvironmentVariable("STANDIN_PING_ADDRESS", null);
				// Only the file and the variable change, so the refill to 1 and 3 must come from a
				// new fetch once connectivity returns.
				Assert.True(EngineLoop.RunUntil(() => CardManager.discover.cards.Count > 0, 10f));
				Assert.Equal(new[] { 1, 3 }, Ids(CardManager.discover));
			}
			finally
			{
				// Cleared again here so a failed assertion cannot leave the variable set for later
				// tests.
				Environment.SetEnvironmentVariable("STANDIN_PING_ADDRESS", null);
				AppScene.End();
			}
		}
	}

	[Fact]
	public void AResumeFetchesTheStreamAgainAndTheColumnsFollowIt()
	{
		using (var backend = new Backend())
		{
			AppScene.Prepare(backend.Port);
			Boot();
			Assert.True(EngineLoop.RunUntil(() => CardManager.discover.cards.Count > 0, 10f));
			string removed = null, added = null;
			// IDs are appended to strings that start as null, so "1" and "4" below also prove
			// exactly one removal and one addition.
			CardManager.discover.cardRemovedEvent += card => removed += card.ID;
			CardManager.discover.cardAddedEvent += card => added += card.ID;
			string stream = Path.Combine(backend.Data, "cards", "mobile_app", "1.json");
			// Card 1 becomes card 4, so after the resume's fetch discover goes from 1, 3 to 3, 4.
			File.WriteAllText(stream, File.ReadAllText(stream).Replace("\"id\": 1,", "\"id\": 4,"));
			File.SetLastWriteTimeUtc(stream, DateTime.UtcNow.AddMinutes(1));

			EngineLoop.SendApplicationPause(true);
			EngineLoop.SendApplicationPause(false);
			Assert.True(EngineLoop.RunUntil(() => added != null, 10f));
			Assert.Equal(new[] { 3, 4 }, Ids(CardManager.discover));
			Assert.Equal("1", removed);
			Assert.Equal("4", added);
			AppScene.End();
		}
	}

	static string[] Shown(CardColumn column)
	{
		Transform grid = column.grid.transform;
		// Children without a UILabel give null, and an empty grid gives an empty array.
		return Enumerable.Range(0, grid.childCount).Select(i => grid.GetChild(i).GetComponentInChildren<UILabel>()).Select(label => label == null ? null : label.text).ToArray();
	}

	// The main menu's carousel button; its spawner loads one column element per column CardManager has.
	static CardColumn[] OpenTheCarousel()
	{
		Assert.True(Click("StandardMenu(Clone)/Carousel Button") && Shows(UIManager.MENU_STATE_CAROUSEL));
		CardColumn[] columns = null;
		// The columns are read again on each poll until all three have loaded.
		Assert.True(EngineLoop.RunUntil(() => (columns = GameObject.Find("Element Root/Carousel(Clone)").GetComponentsInChildren<CardColumn>()).Length == 3, 10f));
		return columns;
	}

	[Fact]
	public void TheCarouselHoldsOneColumnPerConfiguredColumnShowingItsCards()
	{
		using (var backend = new Backend())
		{
			AppScene.Prepare(backend.Port);
			BootToMainMenu();
			Assert.True(EngineLoop.RunUntil(() => CardManager.offers.cards.Count > 0, 10f));
			CardColumn[] columns = OpenTheCarousel();

			// The IDs are sorted first, because the order the spawner creates columns in is not
			// checked.
			Assert.Equal(new[] { "0 Spawner Discover", "1 Spawner Favorites", "2 Spawner Offers" }, columns.Select(c => c.id).OrderBy(id => id));
			CardColumn discover = columns.Single(c => c.id.EndsWith("Discover")), favorites = columns.Single(c => c.id.EndsWith("Favorites"));
			Assert.Equal(new[] { "Meet the fox", "Colour the dragon" }, Shown(discover));
			Assert.Equal(new[] { "The garden book" }, Shown(columns.Single(c => c.id.EndsWith("Offers"))));
			Assert.Empty(Shown(favorites));
			Assert.Equal("Cards you add to your favourites show here.", favorites.emptyLabel.text);

			Assert.True(Click("Top Menu(Clone)/Anchor/Standard Menu Button") && Shows("StandardMenu"));
			AddFavouriteFromThePage();
			// The carousel is reopened so its favourites column is built from the updated
			// CardManager.
			favorites = OpenTheCarousel().Single(c => c.id.EndsWith("Favorites"));
			Assert.Equal(new[] { "Meet the Friend" }, Shown(favorites));
			Assert.False(favorites.emptyLabel.gameObject.activeSelf);
			AppScene.End();
		}
	}
}
