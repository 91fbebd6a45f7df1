/*
 * Singleton holding the card columns chosen in Configure; its static accessors return null or
 * false until Configure has run. Discover and Offers come from one card stream. RefreshCardStreams
 * asks IOManager for it at most once per frame. CardsReturned sorts the cards by ID, splits them
 * by type, and replaces a column's contents on the main thread only when they differ. A failed
 * fetch raises an error and waits for full connectivity to fetch again; resuming the app also
 * refetches.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UI.Cards.Columns;
using UnityEngine;

namespace UI.Cards
{
    /// <summary>
    /// Manager for all card columns
    /// </summary>
    public class CardManager : MonoBehaviour, IConnectivityResponder
    {
        private static CardManager instance = null;

        /// <summary>
        /// Passed to IOManager with each stream request and to the Favorites column.
        /// </summary>
        private int maxCards;

        /// <summary>
        /// Frame of the last stream request, used to drop repeated requests within one frame.
        /// </summary>
        private int lastFrameRefreshed = 0;

        private bool dontAllowSharing = false;

        /// <summary>
        /// Read and replace the streamed columns' cards. The ColumnDataStreamed constructors in
        /// Configure fill them in, and they stay null for a column that is not configured.
        /// </summary>
        private Func<CardBase[]> getDiscoverCards;
        private Func<OfferCard[]> getOfferCards;

        private Action<CardBase[]> setDiscoverCards;
        private Action<OfferCard[]> setOfferCards;

        private readonly Dictionary<CardColumnType, ColumnData> columnData = new Dictionary<CardColumnType, ColumnData>();
        
        public void GotConnectionResponse(ConnectivityStatus connectivity)
        {
            // Called only after a failed fetch has registered this object; full connectivity
            // unregisters it and fetches again.
            if (connectivity == ConnectivityStatus.FullConnectivity)
            {
                IOManager.UnregisterConnectivityResponder(this);
                RefreshCardStreams();
            }
        }

        public void Configure(int maxCards, int columnTypeFlags, bool dontAllowSharing)
        {
            // Calling this again replaces the instance and rebuilds every column from scratch.
            instance = this;
            this.maxCards = maxCards;
            this.dontAllowSharing = dontAllowSharing;
            columnData.Clear();

            // Bit n of columnTypeFlags enables the column whose value is n. For example, flags 5
            // (bits 0 and 2) enable the columns with values 0 and 2.
            for (CardColumnType columnType = CardColumnType.Discover; columnType <= CardColumnType.Experience; ++columnType)
            {
                // check to see if our column mask includes this column
                if ((columnTypeFlags & (1 << (int)columnType)) != (1 << (int)columnType))
                {
                    continue;
                }

                // Columns other than Experience get a key made of "empty" plus the type name;
                // Experience gets an empty key.
                string emptyCellKey = (columnType != CardColumnType.Experience) ? string.Format("empty{0}", columnType.ToString()) : string.Empty;
                ColumnData storedColumnData = null;

                switch (columnType)
                {
                    case CardColumnType.Discover:
                        // The streamed column hands back getter and setter delegates, which
                        // CardsReturned uses to compare and replace its cards.
                        storedColumnData = new ColumnDataStreamed<CardBase>(emptyCellKey, out getDiscoverCards, out setDiscoverCards);
                        break;
                    case CardColumnType.Offers:
                        storedColumnData = new ColumnDataStreamed<OfferCard>(emptyCellKey, out getOfferCards, out setOfferCards);
                        break;
                    case CardColumnType.Favorites:
                        // Favorites are capped at maxCards, stored under the favourites preference
                        // key, and logged to analytics. A card without an experience is logged
                        // with empty experience fields.
                        storedColumnData = new ColumnDataCurated(emptyCellKey, maxCards, GlobalDataKeys.PlayerPrefKeys.FAVOURITES_KEY, card =>
                        {
                            if (card.Experience == null)
                            {
                                ApplicationManager.Instance.AnalyticsReporter.LogFavorite(card.ID.ToString(), card.URL, string.Empty, string.Empty, string.Empty, string.Empty);
                            }
                            else
                            {
                                ApplicationManager.Instance.AnalyticsReporter.LogFavorite(card.ID.ToString(), card.URL, card.Experience.TargetID, card.Experience.id, card.Experience.ProjectID, card.Experience.ContentID);
                            }
                        });
                        break;
                    case CardColumnType.Experience:
                        storedColumnData = new ColumnDataHashTable();
                        break;
                    default:
                        // Any other type in the range gets no column.
                        continue;
                }

                if (storedColumnData != null)
                {
                    columnData[columnType] = storedColumnData;
                }
                else
                {
                    Utilities.Log.Error(string.Format("CardManager: Configure: ColumnData for {0} was not defined.", columnType));
                }
            }

            RefreshCardStreams();

            // Unsubscribing first keeps a repeated Configure from adding the handler twice.
            ApplicationManager.DoOnApplicationPause -= DoOnApplicationPause;
            ApplicationManager.DoOnApplicationPause += DoOnApplicationPause;
        }

        private void OnDestroy()
        {
            ApplicationManager.DoOnApplicationPause -= DoOnApplicationPause;
        }

        public static ColumnDataCurated favorites
        {
            get { return (ColumnDataCurated)GetCardColumn(CardColumnType.Favorites); }
        }

        public static ColumnDataStreamed<CardBase> discover
        {
            get { return (ColumnDataStreamed<CardBase>)GetCardColumn(CardColumnType.Discover); }
        }

        public static ColumnDataStreamed<OfferCard> offers
        {
            get { return (ColumnDataStreamed<OfferCard>)GetCardColumn(CardColumnType.Offers); }
        }

        public static ColumnDataHashTable experiences
        {
            get { return (ColumnDataHashTable)GetCardColumn(CardColumnType.Experience); }
        }

        public static bool HasCardColumn(CardColumnType column)
        {
            // False before any Configure.
            return (instance != null) ? instance.columnData.ContainsKey(column) : false;
        }

        public static ColumnData GetCardColumn(CardColumnType column)
        {
            // Null for a missing column, so the typed accessors above return null too.
            return HasCardColumn(column) ? instance.columnData[column] : null;
        }

        public static bool DontAllowSharing
        {
            get
            {
                // Sharing counts as disallowed until Configure has run.
                return (instance != null) ? instance.dontAllowSharing : true;
            }
        }

        /// <summary>
        /// Dereferences instance, so Configure must have run first.
        /// </summary>
        public static void RefreshCardStreams()
        {
            // prevent multiple udpates per frame
            if (instance.lastFrameRefreshed != UnityEngine.Time.frameCount)
            {
                instance.lastFrameRefreshed = UnityEngine.Time.frameCount;

                // Only the two streamed columns need the request.
                if (HasCardColumn(CardColumnType.Discover) || HasCardColumn(CardColumnType.Offers))
                {
                    IOManager.GetCardStream(instance.CardsReturned, instance.maxCards);
                }
            }
        }

        private void DoOnApplicationPause(bool pause)
        {
            if (!pause)
            {
                RefreshCardStreams();
            }
        }
        
        private void CardsReturned(CardBase[] newCards, string url, string error)
        {
            if(!string.IsNullOrEmpty(error) || newCards == null)
            {
                // Any failure other than a cancellation is a hard error, including a null array
                // with no error text; a cancellation is soft. Either way, the manager then waits
                // for connectivity to retry.
                if (String.Compare(error, GlobalDataKeys.IO.CANCELED, StringComparison.OrdinalIgnoreCase) != 0)
                {
                    // this is a hard error.  we need to do something.
                    ErrorSystem.RaiseHardError(new UnityException("Card Manager: Cards Returned: " + error), GlobalDataKeys.ErrorKeys.DOWNLOAD_ERROR);
                }
                else
                {
                    // this is a soft error, low chance of hard failure.  inform but continue.
                    ErrorSystem.RaiseSoftError(new UnityException("Card Manager: Cards Returned: " + error));
                }

                IOManager.RegisterConnectivityResponder(this);
                return;
            }
            
            //Sort all incoming cards so we can easily compare lists.
            Array.Sort(newCards, (cb1, cb2) => cb1.ID.CompareTo(cb2.ID));

            // Split by exact type: cards whose runtime type is OfferCard go to Offers, all others
            // to Discover. A column that is not configured gets an empty array.
            CardBase[] newDiscoverCards = HasCardColumn(CardColumnType.Discover) 
                                          ? newCards.Where(c => c.GetType() != typeof(OfferCard)).ToArray() 
                                          : new CardBase[0];

            OfferCard[] newOfferCards = HasCardColumn(CardColumnType.Offers) 
                                        ? Array.ConvertAll(newCards.Where(c => c.GetType() == typeof(OfferCard)).ToArray(), card => (OfferCard)card) 
                                        : new OfferCard[0];

            // The setter runs only when the sorted list differs from what the column holds, and it
            // is queued to run on the main thread.
            if (getDiscoverCards != null && !ListsAreEqual(newDiscoverCards, getDiscoverCards()))
            {
                Loom.QueueOnMainThread(() =>
                {
                    setDiscoverCards(newDiscoverCards);
                });
            }

            if (getOfferCards != null && !ListsAreEqual(newOfferCards, getOfferCards()))
            {
                Loom.QueueOnMainThread(() =>
                {
                    setOfferCards(newOfferCards);
                });
            }
        }

        /// <summary>
        /// True when both are null, or both yield elements that match by Equals, in the same order
        /// and the same count. Example: comparing [1, 2] with [1, 2, 3], the first runs out while
        /// the second still has an element, so the result is false.
        /// </summary>
        private static bool ListsAreEqual(System.Collections.IEnumerable list1, System.Collections.IEnumerable list2)
        {
            if (list1 == null || list2 == null)
            {
                return list1 == null && list2 == null;
            }

            var enum1 = list1.GetEnumerator();
            var enum2 = list2.GetEnumerator();

            while (enum1.MoveNext())
            {
                if (!enum2.MoveNext() || !enum1.Current.Equals(enum2.Current))
                {
                    return false;
                }
            }

            if (enum1.MoveNext() || enum2.MoveNext())
            {
                return false;
            }

            return true;
        }
    }
}
