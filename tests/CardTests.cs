using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using UI.Cards;
using UnityEngine;
using Xunit;
using State = ApplicationManager.ApplicationState;

// The cards (CardManager as UIData configures it from the configuration), on the backend stand-in's card stream.
public class CardTests
{
	static ApplicationManager Boot()
	{
		ApplicationManager app = AppScene.Create(false);
		Assert.True(EngineLoop.RunUntil(() => app.State == State.Menu, 15f));
		return app;
	}

	static int[] Ids(UI.Cards.Columns.ColumnData column)
	{
		return column.cards.Select(card => card.ID).ToArray();
	}

	[Fact]
	public void TheStreamFromTheBackendSplitsIntoItsColumns()
	{
		using (var backend = new Backend())
		{
			AppScene.Prepare(backend.Port);
			Boot();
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
			Boot();
			var reactor = new GameObject("Favourite").AddComponent<AddToFavoritesReactor>();
			reactor.optionalCardID = 3;
			EngineLoop.RunFrames(1);
			reactor.Fire();
			Assert.True(EngineLoop.RunUntil(() => CardManager.favorites.cards.Count > 0, 10f));
			string received = Path.Combine(Path.GetDirectoryName(backend.Data), "received", "analytics");
			Func<bool> logged = () => Directory.Exists(received) && Directory.GetFiles(received).SelectMany(f => JArray.Parse(File.ReadAllText(f)))
				.Any(e => (string)e["event"] == "favorite" && (string)e["properties"]["card_id"] == "3");
			Assert.True(EngineLoop.RunUntil(logged, 10f));
			AppScene.End();

			Boot();
			Assert.Equal(new[] { 3 }, Ids(CardManager.favorites));
			Assert.Equal("Colour the dragon", CardManager.favorites.cards[0].Title);
			AppScene.End();
		}
	}

	[Fact]
	public void TheStreamIsFetchedAgainWhenConnectivityComesBack()
	{
		using (var backend = new Backend())
		{
			string stream = Path.Combine(backend.Data, "cards", "mobile_app", "1.json");
			File.Move(stream, stream + ".off");
			Environment.SetEnvironmentVariable("STANDIN_PING_ADDRESS", "none");
			try
			{
				AppScene.Prepare(backend.Port);
				Boot();
				Assert.True(EngineLoop.RunUntil(() => AppScene.Log.ToString().Contains("Card Manager: Cards Returned"), 10f));
				Assert.Empty(CardManager.discover.cards);

				File.Move(stream + ".off", stream);
				Environment.SetEnvironmentVariable("STANDIN_PING_ADDRESS", null);
				Assert.True(EngineLoop.RunUntil(() => CardManager.discover.cards.Count > 0, 10f));
				Assert.Equal(new[] { 1, 3 }, Ids(CardManager.discover));
			}
			finally
			{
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
			CardManager.discover.cardRemovedEvent += card => removed += card.ID;
			CardManager.discover.cardAddedEvent += card => added += card.ID;
			string stream = Path.Combine(backend.Data, "cards", "mobile_app", "1.json");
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
}
