/*
 * Adds one card to the favorites column when fired. The card is chosen by optionalCardID when that
 * is 0 or more, and otherwise by the ID the handler reports. AddCard reuses the cached card while
 * its ID still matches the wanted ID; otherwise a coroutine either scans the experiences column or
 * downloads the card through IOManager. The scan always calls FinishAddingCard, but the download
 * does so only when it returns a card without error. FinishAddingCard checks the columns and
 * refuses duplicates before adding.
 */
using UnityEngine;
using System.Collections;
using System.Linq;
using UI.Cards;

/// <summary>
/// This reactor adds a card 
/// to the favorites <see cref="CardColumn"/>.
/// </summary>
public abstract class AddToFavoritesReactorImpl : FireReactorBase
{
    private CardBase experienceCard;
    /// <summary>
    /// When true, the card is downloaded by ID instead of taken from the handler, and the
    /// experiences-column membership check is skipped.
    /// </summary>
    private bool useOptionalCardId;
    public int optionalCardID = -1;

    protected override void ActivateBehavior()
    {
        useOptionalCardId = optionalCardID >= 0;
    }

    public override void Fire()
    {
        AddCard();
    }

    private void AddCard()
    {
        // Recomputed on every fire because optionalCardID is public and may change after
        // ActivateBehavior set the flag.
        useOptionalCardId = optionalCardID >= 0;

        // The wanted ID is optionalCardID in ID mode, the handler's card ID otherwise, or -1 with
        // no handler. Example: optionalCardID 7 with a cached card of ID 7 goes straight to
        // FinishAddingCard, but changing it to 9 starts a new lookup.
        if (experienceCard == null ||
            experienceCard.ID != (useOptionalCardId ? optionalCardID : handler == null ? -1 : handler.GetCardID()))
        {
            // The card is looked up once and cached; later fires reuse it while the wanted ID
            // stays the same.
            experienceCard = null;
            StartCoroutine(FindExperienceCard());
        }
        else
        {
            FinishAddingCard();
        }
    }

    private void FinishAddingCard()
    {
        if (!CardManager.HasCardColumn(CardColumnType.Favorites) ||
            !CardManager.HasCardColumn(CardColumnType.Experience))
        {
            return;
        }

        if (CardManager.favorites.cards == null)
        {
            return;
        }

        // In handler mode the card must still be in the experiences column; a downloaded card is
        // added without that check.
        if (
            (CardManager.experiences.cards == null ||
            !CardManager.experiences.cards.Contains(experienceCard))
            && !useOptionalCardId)
            return;

        if (CardManager.GetCardColumn(CardColumnType.Favorites).Contains(experienceCard))
        {
            Debug.LogError(GetType().ToString() + " [" + GetInstanceID() + " ]- Target Already in Favorites!!");
            return;
        }

        if (!useOptionalCardId)
        {
            // Handler mode adds the entry that experiences.Find returns, not the cached reference
            // itself.
            var card = CardManager.experiences.Find(experienceCard);
            CardManager.favorites.Add(card);
        }
        else
        {
            CardManager.favorites.Add(experienceCard);
        }

        Log(GetType().ToString() + " [" + GetInstanceID() + " ]- Added Experience card to favorites: " + experienceCard.Title + "- ID: " + experienceCard.ID);
    }

    private IEnumerator FindExperienceCard()
    {
        if (!useOptionalCardId)
        {
            // Polls once per frame end until a handler is assigned.
            while (handler == null)
                yield return new WaitForEndOfFrame();

            // Without an experience column or its cards there is no card to find.
            if (CardManager.experiences == null || CardManager.experiences.cards == null)
                yield break;

            // Iterates a copy of the list, and the loop does not stop at a match, so with repeated
            // IDs the last match is cached.
            foreach (var card in CardManager.experiences.cards.ToList())
            {
                if (card.ID == handler.GetCardID())
                {
                    experienceCard = card;
                    Log(GetType().ToString() + " [" + GetInstanceID() + " ]- Current Experience Card:" + card.Title);
                }
            }
            FinishAddingCard();
        }
        else
        {
            IOManager.DownloadCard(optionalCardID, SetExperienceCard);
        }
    }

    /// <summary>
    /// Download callback: a non-empty error is logged with the URL and nothing is added, and a null
    /// card also adds nothing.
    /// </summary>
    private void SetExperienceCard(CardBase cardbase, string url, string error)
    {
        if (!string.IsNullOrEmpty(error))
        {
            Debug.LogError(GetType().ToString() + " [" + GetInstanceID() + " ]- Card download error:" + error + " url = " + url);
            return;
        }

        if (cardbase != null)
        {
            experienceCard = cardbase;
            FinishAddingCard();
        }
    }
}
