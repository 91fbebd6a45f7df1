/*
 * Builds the carousel's card column spawners. On Start it walks the column types in enum order and
 * keeps Discover, Offers and Favorites whenever CardManager reports them. It names each spawner
 * root by its position and type, and asks the base branch to fill every root with the card column
 * path. It then waits each frame until every SpawnerData reports finishedIntro, and turns the
 * Rotator to the column picked by the static startingCardColumn. Elements call RegisterElement to
 * claim a SpawnerData, and Close empties every branch.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using UI.Cards;

namespace UI.AppMenu.Carousel {
  /// <summary>Spawns UI elements using a prefab instantiated with a specific name.</summary>
  /// <seealso cref="UI.AppMenu.ViewElementBranch"/>
  public class ElementSpawner : ViewElementBranch {
    [SerializeField]
    private string cardColumnPath = "_AppMenu/_Main/Card Column";

    /// <summary>
    /// Static, so shared by every spawner; if the chosen column is not kept, startingIndex stays 0
    /// and the first column is shown.
    /// </summary>
    public static CardColumnType startingCardColumn = CardColumnType.Discover;

    private Rotator rotator = null;
    private readonly List<SpawnerData> spawnersNeeded = new List<SpawnerData>();

    #region Methods
    public void RegisterElement(out SpawnerData spawnerData) {
      // Returns the first entry not yet marked applied, or null when none is left;
      // isAppliedToSpawner is not set here, so until the caller sets it the next caller gets the
      // same entry.
      spawnerData = spawnersNeeded.Find(sData => !sData.isAppliedToSpawner); 
      // The Rotator folds several calls in one frame into a single rescan of its elements.
      rotator.FindElements();
    }

    public void Close() {
      foreach (SpawnerData sData in spawnersNeeded) {
        SetBranchElements(sData.rootName, new string[] {});
      }
    }
    #endregion

    #region MonoBehaviour
    private void Awake() {
      rotator = GetComponent<Rotator>();
    }

    private IEnumerator Start() {
      spawnersNeeded.Clear();

      int startingIndex = 0;
      int index = 0;

      // Walks the enum from Discover up to Total, so column order follows the enum order; only
      // Discover, Offers and Favorites that CardManager has are kept.
      for (CardColumnType columnIt = CardColumnType.Discover; columnIt < CardColumnType.Total; ++columnIt) {
        bool columnTypeAllowedInMenu = columnIt == CardColumnType.Discover ||
          columnIt == CardColumnType.Offers ||
          columnIt == CardColumnType.Favorites;

        if (!columnTypeAllowedInMenu || !CardManager.HasCardColumn(columnIt)) {
          continue;
        }

        if (startingCardColumn == columnIt) {
          startingIndex = index;
        }

        // index grows only for kept columns, so indices run densely from 0; e.g. with Discover and
        // Offers kept, the second root is "1 Spawner Offers".
        string rootName = String.Format("{0} Spawner {1}", index, columnIt.ToString());
        spawnersNeeded.Add(new SpawnerData(columnIt, index++, rootName));
      }

      int spawnersCount = spawnersNeeded.Count;
      for (int spawnerIt = 0; spawnerIt < spawnersCount; ++spawnerIt) {
        SetBranchElements(spawnersNeeded[spawnerIt].rootName, new string[] {cardColumnPath});
      }

      // With no kept columns the list is empty, the loop ends at once and index 0 is requested.
      while (ASpawnerIsStillPlayingIntro()) {
        yield return new WaitForEndOfFrame();
      }

      // SwitchToIndex does nothing while the Rotator's preventDrag is set.
      rotator.SwitchToIndex(startingIndex);
    }

    private bool ASpawnerIsStillPlayingIntro() {
      SpawnerData foundLockedSpawnerData = spawnersNeeded.Find(
        sData => !sData.finishedIntro
      );
      return foundLockedSpawnerData != null;
    }

    #endregion

    #region Types
    public class SpawnerData {
      public readonly CardColumnType columnType;
      public readonly int index;
      public readonly string rootName;

      public bool isAppliedToSpawner = false;
      public bool finishedIntro = false;

      public SpawnerData(CardColumnType columnType, int index, string rootName) {
        this.columnType = columnType;
        this.index = index;
        if (this.columnType != CardColumnType.Discover &&
          this.columnType != CardColumnType.Offers &&
          this.columnType != CardColumnType.Favorites) {
          Utilities.Log.Error("CarouselMenu: SpawnerData: SpawnerData_constructor: Invalid column type.");
        }
        this.rootName = rootName;
      }
    }
    #endregion
  }
}
