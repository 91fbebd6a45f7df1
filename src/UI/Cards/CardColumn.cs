using System;
using System.Collections.Generic;
using UI.AppMenu.Carousel;
using UI.Cards.Columns;
using UnityEngine;

namespace UI.Cards
{
	/// <summary>
	/// The carousel's column element ("_AppMenu/_Main/Card Column"). ElementSpawner loads one into each
	/// of its "{index} Spawner {column}" branches; each one takes a free SpawnerData, shows the cards
	/// of that CardManager column (one copy of cardTemplate per card, or emptyLabel when there are
	/// none) and follows the column's changes. It tells the spawner when its intro has played, and sits
	/// on the Rotator's circle as an IRotatorElement; a click turns the carousel to it.
	/// </summary>
	public class CardColumn : MonoBehaviour, IRotatorElement
	{
		public UILabel titleLabel;
		public UILabel emptyLabel;
		public UIGrid grid;
		public GameObject cardTemplate;

		private ElementSpawner.SpawnerData spawnerData;
		private ColumnData column;
		private bool registered;

		private int index;
		private float radius;
		private float localAngle;
		private Action<int> switchIndex;

		private readonly List<GameObject> cardViews = new List<GameObject>();

		public string id
		{
			// The branch name starts with the spawner's index, so the Rotator's sort keeps the
			// spawner's column order.
			get { return spawnerData != null ? spawnerData.rootName : name; }
		}

		public void Init(int index, float radius, float localAngle, Action<int> switchIndex, out Action<float> rotateMethod)
		{
			this.index = index;
			this.radius = radius;
			this.localAngle = localAngle;
			this.switchIndex = switchIndex;
			rotateMethod = Rotate;
		}

		/// <summary>
		/// Places the column on the circle: at a total angle of -90 degrees it is in front (at the
		/// circle's front point, facing the camera); the others stand around the circle behind it.
		/// </summary>
		private void Rotate(float angle)
		{
			float degrees = localAngle + angle;
			float radians = degrees * Mathf.Deg2Rad;
			transform.localPosition = new Vector3(radius * Mathf.Cos(radians), 0, radius * (1 + Mathf.Sin(radians)));
			transform.localRotation = Quaternion.Euler(0, -(degrees + 90), 0);
		}

		/// <summary>
		/// Runs when the view element's intro shows this object, under its spawner's branch. The
		/// column registers once.
		/// </summary>
		private void OnEnable()
		{
			if (registered)
			{
				return;
			}

			ElementSpawner spawner = NGUITools.FindInParents<ElementSpawner>(transform);
			if (spawner == null)
			{
				Utilities.Log.Error("CardColumn: OnEnable: no ElementSpawner above " + name);
				return;
			}

			spawner.RegisterElement(out spawnerData);
			if (spawnerData == null)
			{
				Utilities.Log.Error("CardColumn: OnEnable: the spawner has no free column for " + name);
				return;
			}

			registered = true;
			spawnerData.isAppliedToSpawner = true;

			column = CardManager.GetCardColumn(spawnerData.columnType);
			if (column != null)
			{
				column.cardAddedEvent += OnCardsChanged;
				column.cardRemovedEvent += OnCardsChanged;
			}

			if (titleLabel != null)
			{
				titleLabel.text = Localization.Get(spawnerData.columnType.ToString());
			}

			ShowCards();

			// The spawner waits for every column's intro before it turns the carousel.
			ViewElement viewElement = GetComponent<ViewElement>();
			if (viewElement != null)
			{
				viewElement.on_end_transition += FinishIntro;
			}
			else
			{
				spawnerData.finishedIntro = true;
			}
		}

		private void FinishIntro()
		{
			GetComponent<ViewElement>().on_end_transition -= FinishIntro;
			spawnerData.finishedIntro = true;
		}

		private void OnCardsChanged(CardBase card)
		{
			ShowCards();
		}

		private void ShowCards()
		{
			foreach (GameObject cardView in cardViews)
			{
				Destroy(cardView);
			}
			cardViews.Clear();

			List<CardBase> cards = column != null ? column.cards : null;
			bool empty = cards == null || cards.Count == 0;

			if (emptyLabel != null)
			{
				emptyLabel.gameObject.SetActive(empty);
				emptyLabel.text = column != null ? Localization.Get(column.emptyCellKey) : string.Empty;
			}

			if (empty)
			{
				return;
			}

			foreach (CardBase card in cards)
			{
				GameObject cardView = (GameObject)Instantiate(cardTemplate);
				cardView.name = "Card " + card.ID;
				grid.AddChild(cardView.transform);
				cardView.SetActive(true);

				UILabel label = GameObjectExtensions.GetComponentInChildren<UILabel>(cardView, true);
				if (label != null)
				{
					label.text = card.Title;
				}

				cardViews.Add(cardView);
			}

			// The old views go at the end of the frame; the grid lays out what is left on the next one.
			grid.repositionNow = true;
		}

		private void OnClick()
		{
			if (switchIndex != null)
			{
				switchIndex(index);
			}
		}

		private void OnDestroy()
		{
			if (column != null)
			{
				column.cardAddedEvent -= OnCardsChanged;
				column.cardRemovedEvent -= OnCardsChanged;
			}
		}
	}
}
