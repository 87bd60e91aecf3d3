/*
 * Counts collected items per type and, while the Inventory button is held, fans copies of the
 * owned item prefabs out on a horizontal arc, highlights the one the look ray hits and uses it
 * when the button is released. On the first held frame Update builds the copies. After that, each
 * frame eases them toward their arc spots, or back to the centre while closing, and destroys them
 * once closed. ItemInstances, ItemPositions, ItemTexts and ItemTypes are parallel lists that share
 * one index per displayed item. A single reused label shows the highlighted item's text and fades
 * in and out.
 */
using UnityEngine;
using System.Collections.Generic;

public class Inventory : MonoBehaviour 
{
		// int is per collectable type -> Collectable.EItemType
		public int[] NumItems;

		public List<GameObject> ItemPrefabs;
		public List<string> ItemLabels;
		public GameObject LabelPrefab;
		public LayerMask LayerMask;
		public AudioClip OpenSound;
		public AudioClip CloseSound;
		public AudioClip HightlightSound;
		
		private bool Showing;

		private List<GameObject> ItemInstances;
		private List<Vector3> ItemPositions;
		private List<string> ItemTexts;
		private List<int> ItemTypes;

		private GameObject HighlightedItem;
		private GameObject LastHighlightedItem;

		private GameObject HighlightedLabel;

		private GameObject HighlightCoolDownItem;
		private float HighlightCoolDown;

		private Transform 		ForwardDirection;
		private Transform 		LookDirection;

		private MinimapPosition MinimapPos;

		public float DisplayArcDistance = 1f;
		public float HighlightArcDistance = 0.6f;
		public float DisplayArcAngle = 100f;

    void Start()
    {
				// One count per item type, indexed by the EItemType value cast to int, so
				// ItemPrefabs and ItemLabels need an entry for each of these four indices.
				NumItems = new int[4];

				// +1 for the torch
				NumItems[(int)Collectable.EItemType.Oil] = 1;

				ItemInstances = new List<GameObject>();
				ItemPositions = new List<Vector3>();
				Showing = false;

				HighlightedItem = null;
				LastHighlightedItem = null;
				HighlightCoolDownItem = null;

				ForwardDirection = GameObject.FindWithTag(Tags.ForwardDirection).transform;
				LookDirection = GameObject.FindWithTag(Tags.LookDirection).transform;

				MinimapPos = GameObject.FindWithTag(Tags.Minimap).GetComponent<MinimapPosition>();

				// One label object is created up front, hidden, and reused for every highlight.
				HighlightedLabel = Instantiate(LabelPrefab) as GameObject;
				HighlightedLabel.transform.parent = transform;

				HighlightedLabel.renderer.enabled = false;
    }

    void Update()
    {
				bool ShowingInventory = Input.GetButton ("Inventory");

				if (!Showing && ShowingInventory)
				{
						Showing = true;
						HighlightCoolDownItem = null;

						Vector3 LookDir = ForwardDirection.forward;
						Vector3 FlattenedFwd = transform.forward;
						FlattenedFwd.y = 0;
						FlattenedFwd.Normalize ();

						// align us to the look direction
						transform.rotation = Quaternion.FromToRotation (FlattenedFwd, LookDir) * transform.rotation;

						List<System.Tuple<GameObject, string, int>> ObjectList = BuildItemList();

						ItemTexts = new List<string>(ObjectList.Count);
						ItemTypes = new List<int>(ObjectList.Count);

						// The arc is split into Count+1 equal gaps so no item sits on its ends:
						// with a 100 degree arc and 3 items, SliceAngle is 25 and the items sit at
						// -25, 0 and 25 degrees.
						float SliceAngle = DisplayArcAngle / (ObjectList.Count + 1);
						float StartAngle = -DisplayArcAngle / 2;

						for (int i=0 ; i<ObjectList.Count ; ++i)
						{
								// for each item we add some offset along... the arc
								float AngleOffset = StartAngle + SliceAngle * (i+1);
								Quaternion AngleOffsetRot = Quaternion.AngleAxis(AngleOffset, Vector3.up);
								Vector3 AngleDisplacement = Vector3.forward * DisplayArcDistance;
								AngleDisplacement = AngleOffsetRot * AngleDisplacement;

								GameObject ItemInstance = Instantiate(ObjectList[i].Item1) as GameObject;
								ItemInstance.transform.parent = transform;
								ItemInstance.transform.localPosition = Vector3.zero;

								// Disables every Collectable under this object, including the copy
								// just parented to it.
								Collectable[] components = GetComponentsInChildren<Collectable>();

								foreach(Collectable cobj in components)
								{
									cobj.enabled = false;
								}

								ItemInstances.Add (ItemInstance);
								ItemPositions.Add (AngleDisplacement);
								ItemTexts.Add(ObjectList[i].Item2);
								ItemTypes.Add (ObjectList[i].Item3);
						}

						AudioSource.PlayClipAtPoint(OpenSound, transform.position);
				}

				if (Showing)
				{
						if (ShowingInventory)
						{
								GameObject ClosestItem = GetHighlightedItem();

								if (ClosestItem != null)
								{
										if(ClosestItem != HighlightedItem)
										{
												AudioSource.PlayClipAtPoint(HightlightSound, ClosestItem.transform.position);
										}
								}

								// When the highlight leaves an item, GetHighlightedItem ignores
								// that item for 0.4 seconds while it eases back out from the
								// nearer highlight distance.
								if(HighlightedItem != null && ClosestItem != HighlightedItem)
								{
										//lets act like its "displaced" for a little while
										HighlightCoolDownItem = HighlightedItem;
										HighlightCoolDown = 0.4f;
								}

								HighlightedItem = ClosestItem;
						}
						else
						{
								if (Input.GetButtonUp("Inventory"))
								{
										AudioSource.PlayClipAtPoint(CloseSound, transform.position);

										// The released item's type is looked up through its index
										// in the parallel ItemTypes list; UseItem acts only on Oil
										// and Note.
										if (HighlightedItem != null)
										{
												int index = 0;
												for(int i=0 ; i<ItemInstances.Count ; ++i)
												{
														if (ItemInstances[i] == HighlightedItem)
														{
																index = i;
														}
												}
												UseItem((Collectable.EItemType)ItemTypes[index]);
										}
								}

								HighlightedItem = null;
						}						

						bool bFinishedClosing = false;

						for(int i=0 ; i < ItemInstances.Count ; ++i)
						{
								//move them around
								if (ShowingInventory)
								{
										ItemPositions[i] = GetItemPosition(i, ItemInstances[i] == HighlightedItem);
								}
								else
								{
										ItemPositions[i] = Vector3.zero;
								}

								Vector3 ItemDisplacement = ItemPositions[i] - ItemInstances[i].transform.localPosition;

								// Each frame covers a fixed fraction of the remaining distance,
								// which gives an ease-out: at 60 frames per second and rate 4, an
								// item moves about 6.7% of the gap per frame, and closing uses
								// rate 8 to return twice as fast.
								ItemInstances[i].transform.localPosition += ItemDisplacement * Time.deltaTime * (ShowingInventory ? 4f : 8f);

								ItemInstances[i].transform.localRotation *= Quaternion.EulerRotation(0,Time.deltaTime * 0.5f, 0);
								if (!ShowingInventory)
								{
										// Closing counts as finished as soon as any one item is
										// within 0.01 units of the centre.
										if (ItemDisplacement.sqrMagnitude <= 0.0001f)
										{
												bFinishedClosing = true;
										}
								}
						}


						if (HighlightedItem != null)
						{
								HighlightedLabel.renderer.enabled = true;

								// The label is placed 0.1 below the item and then pulled 0.1
								// toward the inventory origin, so it sits on the inner side of the
								// arc.
								HighlightedLabel.transform.localPosition = HighlightedItem.transform.localPosition - Vector3.up * 0.1f;

								//always sitting on top of the object slightly
								Vector3 LabelDisplacement = -HighlightedLabel.transform.localPosition;
								LabelDisplacement.Normalize();

								HighlightedLabel.transform.localPosition += LabelDisplacement * 0.1f;

								// Faces the label toward the inventory origin, tilted 75 degrees
								// about its right axis.
								HighlightedLabel.transform.localRotation = Quaternion.LookRotation(-HighlightedLabel.transform.localPosition, Vector3.up) * Quaternion.AngleAxis(75, Vector3.right);

								Color Col = HighlightedLabel.renderer.material.color;

								// Alpha rises by 2.5 per second and reaches full in 0.4 seconds,
								// but restarts at zero whenever the highlight switches to another
								// item, which is also when the text is swapped.
								float AlphaResult = Mathf.Clamp(Col.a + Time.deltaTime * 2.5f, 0.0f, 1.0f);

								if (LastHighlightedItem != HighlightedItem)
								{
										AlphaResult = 0.0f;

										int index = 0;
										for (int i = 0; i < ItemInstances.Count; ++i)
										{
												if (ItemInstances[i] == HighlightedItem)
												{
														index = i;
												}
										}
										HighlightedLabel.GetComponent<TextLabel>().Text = ItemTexts[index];
								}

								Col.a = AlphaResult;

								HighlightedLabel.renderer.material.color = Col;

								LastHighlightedItem = HighlightedItem;
						}
						else
						{
								Color Col = HighlightedLabel.renderer.material.color;
								// Fades out at 4 per second and hides the renderer once alpha
								// reaches zero.
								float AlphaResult = Mathf.Clamp(Col.a - Time.deltaTime * 4.0f, 0.0f, 1.0f);

								Col.a = AlphaResult;
								HighlightedLabel.renderer.material.color = Col;

								if (AlphaResult <= 0)
								{
										HighlightedLabel.renderer.enabled = false;
								}

								LastHighlightedItem = null;
						}

						if (bFinishedClosing)
						{
								//closed
								foreach(GameObject ItemInstance in ItemInstances)
								{
										Destroy(ItemInstance);
								}
								ItemInstances.Clear();
								ItemPositions.Clear();

								Showing = false;
						}

						// Unity's object-to-bool conversion serves as the null check here.
						if (HighlightCoolDownItem)
						{
								HighlightCoolDown -= Time.deltaTime;

								if (HighlightCoolDown <= 0.0f)
								{
										HighlightCoolDownItem = null;
										HighlightCoolDown = 0.0f;
								}
						}
				}

				// The minimap stays hidden for as long as the button is held.
				MinimapPos.Hide = ShowingInventory;
    }

		/// <summary>
		/// Gives the same arc slot as the opening layout, but a highlighted item is drawn in to
		/// HighlightArcDistance, 0.6 against the default 1.
		/// </summary>
		private Vector3 GetItemPosition(int index, bool highlighted = false)
		{
				float SliceAngle = DisplayArcAngle / (ItemInstances.Count + 1);
				float StartAngle = -DisplayArcAngle / 2;

				float AngleOffset = StartAngle + SliceAngle * (index+1);
				Quaternion AngleOffsetRot = Quaternion.AngleAxis(AngleOffset, Vector3.up);
				Vector3 AngleDisplacement = Vector3.forward * (highlighted ? HighlightArcDistance : DisplayArcDistance);
				AngleDisplacement = AngleOffsetRot * AngleDisplacement;

				return AngleDisplacement;
		}

		/// <summary>
		/// Casts from LookDirection along its forward, up to 1.5 times DisplayArcDistance on
		/// LayerMask, and returns the hit object only if it is one of the displayed copies and is
		/// not the one cooling down.
		/// </summary>
		private GameObject GetHighlightedItem()
		{
				RaycastHit Hit;

				if (Physics.Raycast(LookDirection.transform.position, LookDirection.forward, out Hit, DisplayArcDistance * 1.5f, LayerMask))
				{
						//is this an inventory item?
						foreach(GameObject go in ItemInstances)
						{
								if (go == Hit.collider.gameObject)
								{
										if (go != HighlightCoolDownItem)
										{
												// take the first, its good enough for now
												return go;
										}
								}
						}
				}

				return null;
		}

		/// <summary>
		/// Makes one entry per type with a nonzero count, plus coins even at zero; each entry holds
		/// the prefab, the label formatted with the count, and the type index for UseItem.
		/// </summary>
		private List<System.Tuple<GameObject, string, int>> BuildItemList()
		{
				List<System.Tuple<GameObject, string, int>> ItemList = new List<System.Tuple<GameObject, string, int>>();

				for (int i=0 ; i<NumItems.Length ; ++i)
				{
						Collectable.EItemType Type = (Collectable.EItemType)i;

						if (Type == Collectable.EItemType.Coin || NumItems[i] > 0)
						{
								// add coins always

								string Label = string.Format(ItemLabels[i], NumItems[i]);
								ItemList.Add (new System.Tuple<GameObject, string, int>(ItemPrefabs[i], Label, i));
						}
				}

				return ItemList;
		}

		/// <summary>
		/// Adds iPicked to the type's count with no upper bound.
		/// </summary>
		public void AddItem(Collectable.EItemType eType, int iPicked = 1)
		{
			NumItems[(int)eType] += iPicked;
		}

		/// <summary>
		/// Spends one item and applies its effect only when the count is above zero; other types
		/// fall through and change nothing.
		/// </summary>
		public void UseItem(Collectable.EItemType eType)
		{
			switch(eType) 
			{
			case Collectable.EItemType.Oil:
				if (NumItems[(int)eType] > 0)
				{
					NumItems[(int)eType]--;
					UseOil();				
				}
				break;
			case Collectable.EItemType.Note:
				if (NumItems[(int)eType] > 0)
				{
					NumItems[(int)eType]--;
					UseNote();
				}
				break;
			}
		} 

	private void UseOil()
	{
		// Each oil spent gives the tagged player torch one unit of fuel.
		GameObject.FindWithTag(Tags.PlayerTorch).GetComponent<TorchFuel>().AddFuel(1);
	}

	private void UseNote()
	{
		GameObject.FindWithTag(Tags.PlayerNotes).GetComponent<PlayerNotes>().ShowNote();
	}
}
