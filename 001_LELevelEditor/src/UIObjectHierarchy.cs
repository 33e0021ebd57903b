/*
 * Keeps a scrolling UI list of every scene object that carries a RunLUA component, shown as an
 * indented, colour-grouped tree while the panel is visible. Each frame, Update adds a label row
 * for any new object and flags rows whose object is gone so the next frame rebuilds the list. When
 * m_UpdateList is set, it recomputes parent chains, sorts by name and lays rows out depth-first
 * through ChildDive. Every updateNameTime seconds it refreshes label texts and moves m_Highlight
 * and the scroll to the editor's selected object. The public methods change showEditor, parenting
 * or selection and set flags that Update acts on.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using LE_LevelEditor.Core;
using LE_LevelEditor.UI;

public class UIObjectHierarchy : MonoBehaviour
{
	[SerializeField]
	private GameObject myPanel;
	
	[SerializeField]
	private GameObject contentSection;
	
	[SerializeField]
	private GameObject templateEntry;
	
	[SerializeField]
	private ScrollRect scrollPanel;
	
	[SerializeField]
	private InputField filter;
	
	/// <summary>
	/// Left edge of a root row; each ancestor level shifts a row right by tabX.
	/// </summary>
	[SerializeField]
	private float minX = 5.0f;
	
	[SerializeField]
	private float tabX = 10.0f;
	
	/// <summary>
	/// Row y is startY + gapY * index, so with the defaults row 0 sits at -20, row 1 at -36 and row
	/// 2 at -52.
	/// </summary>
	[SerializeField]
	private float startY = -20.0f;
	
	[SerializeField]
	private float gapY = -16.0f;
	
	/// <summary>
	/// Height the content rect is reset to whenever the list is cleared.
	/// </summary>
	[SerializeField]
	private float minContentY = 300.0f;
	
	/// <summary>
	/// Once a newly added row's y falls below this, each further added row grows the content height
	/// by -gapY (16 with defaults).
	/// </summary>
	[SerializeField]
	private float addAfterContentY = -278.8f;
	
	[SerializeField]
	private bool m_DebugUpdate = false;
	
	[SerializeField]
	private bool m_UpdateList = false;
	
	/// <summary>
	/// y of the most recently added row, which the scroll mapping treats as the bottom of the list.
	/// </summary>
	private float maxY = -20.0f;
	
	/// <summary>
	/// One entry per tracked object, in insertion order until a relayout sorts it by name;
	/// dragIndex indexes into this list.
	/// </summary>
	[SerializeField]
	private List<HierarchyObj> myObjs = new List<HierarchyObj>();
	
	private Toggle myToggle;
	
	/// <summary>
	/// Index into myObjs of the row being dragged, or -1 when no drag is pending.
	/// </summary>
	private int dragIndex = -1;
	
	///clear, update, hide & toggle
	private bool showEditor;
	
	[SerializeField]
	private float updateNameTime = 5.0f;
	
	private float updateTimer = 0.0f;
	
	/// <summary>
	/// Instance ID of the object the scroll last jumped to, or -1 when nothing is highlighted.
	/// </summary>
	private int lastObjID = -1;
	
	[SerializeField]
	private GameObject m_Highlight;
	
	/// <summary>
	/// Start is called on the frame when a script is enabled just before
	/// any of the Update methods is called the first time.
	/// </summary>
	void Start()
	{
		myToggle = GetComponent<Toggle>();
	}

	/// <summary>
	/// Update is called every frame, if the MonoBehaviour is enabled.
	/// </summary>
	void Update()
	{
		// The panel's active state follows showEditor, and hiding it also restarts the label
		// refresh timer.
		if(showEditor && myPanel != null && !myPanel.activeInHierarchy)
		{
			myPanel.SetActive(true);
		}
		
		if(!showEditor && myPanel != null && myPanel.activeInHierarchy)
		{
			updateTimer = 0.0f;
			myPanel.SetActive(false);
		}
		
		if(showEditor)
		{
			// m_DebugUpdate throws away every label and the rows' extra content height so the list
			// is rebuilt from scratch this frame. Any stale entry found below raises it again for
			// the next frame.
			if(m_DebugUpdate)
			{
				foreach(HierarchyObj myHObj in myObjs)
				{
					if(myHObj.label != null)
					{
						Destroy(myHObj.label);
					}
				}
				myObjs.Clear();
				RectTransform rc = contentSection.GetComponent<RectTransform>();
				if(rc != null)
				{
					rc.sizeDelta = new Vector2(rc.sizeDelta.x, minContentY);
				}
				m_DebugUpdate = false;
			}
			
			// Re-scanned every frame; objects are matched by GameObject instance ID, so one
			// already in myObjs is skipped.
			RunLUA[] allObjs = FindObjectsOfType<RunLUA>();
			
			for(int x = 0; x < allObjs.Length; x++)
			{
				GameObject g = allObjs[x].gameObject;
				if(myObjs.Find(e => e.uid == g.GetInstanceID()) == null)
				{
					HierarchyObj hob = new HierarchyObj();
					hob.uid = g.GetInstanceID();
					hob.obj = g;
					// Only a parent that itself has RunLUA counts, so an object under any other
					// parent is treated as a root (-1).
					if(g.transform.parent != null && g.transform.parent.GetComponent<RunLUA>() != null)
					{
						hob.parent = g.transform.parent.gameObject.GetInstanceID();
					}
					else
					{
						hob.parent = -1;
					}
					
					hob.label = Instantiate(templateEntry, contentSection.transform);
					
					if(hob.label != null)
					{
						hob.label.SetActive(true);
						// New rows are stacked below the existing ones by count; the relayout
						// triggered by m_UpdateList repositions them later.
						hob.label.transform.localPosition = new Vector3(minX, startY + (gapY * myObjs.Count), 0.0f);
						maxY = startY + (gapY * myObjs.Count);
						
						// With the defaults, rows 0 to 16 fit (row 16 at -276), and row 17 at -292
						// is the first to add 16 to the content height.
						if(hob.label.transform.localPosition.y < addAfterContentY)
						{
							RectTransform c = contentSection.GetComponent<RectTransform>();
							if(c != null)
							{
								Vector2 v = c.sizeDelta;
								v.y += (gapY * -1.0f);
								c.sizeDelta = v;
							}
						}
						
						hob.name = g.name;
						// Keeps only the text after the last '/', e.g. "Props/Crate" becomes
						// "Crate"; a name with no slash stays whole.
						int slashLoc = -1;
						int locInString = 0;
						foreach(char c in hob.name)
						{
							if(c == '/')
							{
								slashLoc = locInString;
							}
							locInString += 1;
						}
						if(slashLoc > -1)
						{
							hob.name = hob.name.Substring(slashLoc+1);
						}
						Text t = hob.label.GetComponent<Text>();
						string uidString = "";
						string tagString = "";
						// The label is the name followed by the editor name, the UID (when not
						// negative) and the tag (when not Untagged), each joined with " - " and
						// skipped when empty.
						t.text = hob.name;
						
						RunLUA luaObj = hob.obj.GetComponent<RunLUA>();
						ObjUID uidObj = hob.obj.GetComponent<ObjUID>();
						
						if(uidObj != null && uidObj.myUID >= 0)
						{
							uidString = uidObj.myUID.ToString();
						}
						
						if(hob.obj.tag != "Untagged")
						{
							tagString = hob.obj.tag;
						}
						
						if(luaObj != null && luaObj.editorName != "")
						{
							t.text += " - " + luaObj.editorName;
						}
						
						if(uidString != "")
						{
							t.text += " - " + uidString;
						}
						
						if(tagString != "")
						{
							t.text += " - " + tagString;
						}
						
						hob.txt = t;
					}
					
					myObjs.Add(hob);
					m_UpdateList = true;
				}
			}
			
			if(myObjs.Count > 0)
			{
				// A destroyed scene object compares equal to null under Unity's overloaded ==,
				// which is how removed objects are detected here.
				for(int y = myObjs.Count-1; y >= 0; y--)
				{
					if(myObjs[y] != null)
					{
						HierarchyObj h = myObjs[y];
						if((h.uid == -1 || h.obj == null) && h.label != null)
						{
							Destroy(h.label);
							m_DebugUpdate = true;
						}
					}
					else
					{
						m_DebugUpdate = true;
					}
				}
			}
			
			// Skipped while a rebuild is pending, because the list is about to be cleared; the
			// rebuild re-adds every object and sets m_UpdateList again.
			if(m_UpdateList && !m_DebugUpdate)
			{
				int orderCount = 0;
				int rootObjCount = 0;
				
				foreach(HierarchyObj myHObj in myObjs)
				{
					myHObj.parentCount = 0;
					myHObj.directchildren.Clear();
					myHObj.children.Clear();
				}
				
				// Climbs each object's parent links up to its root. Every ancestor gets the uid in
				// children, only the direct parent gets it in directchildren, and parentCount ends
				// as the depth. For example, with C under B under root A, A and B list C as a
				// descendant, B lists it as direct, and C's depth is 2.
				foreach(HierarchyObj hob in myObjs)
				{
					if(hob.parent == -1)
					{
						rootObjCount += 1;
					}
					else
					{
						HierarchyObj parentObj = myObjs.Find(e => e.uid == hob.parent);
						
						while(parentObj != null)
						{
							parentObj.children.Add(hob.uid);
							if(hob.parentCount == 0)
							{
								parentObj.directchildren.Add(hob.uid);
							}
							hob.parentCount += 1;
							int nextParent = parentObj.parent;
							if(nextParent == -1)
							{
								parentObj = null;
							}
							else
							{
								parentObj = myObjs.Find(e => e.uid == nextParent);
							}
						}
					}
					
					orderCount++;
				}
				
				// Sorting by name first makes roots, and the children under each parent, appear
				// alphabetically, since ChildDive walks myObjs in this order.
				myObjs.Sort((HierarchyObj h1, HierarchyObj h2) => h1.name.CompareTo(h2.name));
				List<HierarchyObj> sortedObjs = new List<HierarchyObj>();
				
				foreach(HierarchyObj hob in myObjs)
				{
					if(hob.parent == -1)
					{
						ChildDive(hob, sortedObjs);
					}
				}
				
				orderCount = 0;
				int rowIndex = 0;
				
				foreach(HierarchyObj hob in sortedObjs)
				{
					Vector3 p = hob.label.transform.localPosition;
					// Indents by depth, e.g. depth 2 gives 5 + 2 * 10 = 25.
					p.x = minX + (hob.parentCount * tabX);
					// rowIndex counts only visible rows, so filtered-out rows leave no gaps. Those
					// rows are parked at y = 2000, out of view.
					p.y = startY + (gapY * rowIndex);
					
					bool foundfilter = true;
					
					// The filter is a case-sensitive substring match against the whole label text.
					if(filter != null && filter.text != "")
					{
						if(!hob.txt.text.Contains(filter.text))
						{
							p.y = 2000.0f;
							foundfilter = false;
						}
					}
					
					hob.label.transform.localPosition = p;
					
					if(foundfilter)
					{
						if(hob.parent == -1)
						{
							// Visible roots get evenly spaced hues, e.g. with 4 roots the hues are
							// 0, 0.25, 0.5 and 0.75, and every descendant is painted in its root's
							// colour.
							float hueStep = 1.0f / rootObjCount;
							hob.txt.color = Color.HSVToRGB(hueStep * orderCount, 0.6f, 0.6f);
							
							if(hob.children.Count > 0)
							{
								foreach(HierarchyObj other in sortedObjs)
								{
									if(other.uid == hob.uid)
									{
										continue;
									}
									else if(hob.children.Contains(other.uid))
									{
										other.txt.color = hob.txt.color;
									}
								}
							}
							
							orderCount++;
						}
						
						rowIndex++;
					}
				}
				
				m_UpdateList = false;
			}
			
			// Label refresh and highlight run once every updateNameTime seconds, or on the next
			// frame after selectObj fills the timer.
			if(updateTimer >= updateNameTime)
			{
				LE_GUI3dObject gobj = FindObjectOfType<LE_GUI3dObject>();
				LE_Object sObj = null;
				if(gobj != null)
				{
					sObj = gobj.SelectedObject;
				}
				
				bool highlightedObjFound = false;
				
				foreach(HierarchyObj myHObj in myObjs)
				{
					if(myHObj.txt != null && myHObj.obj != null)
					{
						string uidString = "";
						string tagString = "";
						// Rebuilt in the same format as at creation so that renames and UID or tag
						// changes show up; LastIndexOf returns -1 when there is no slash, so +1
						// keeps the whole name, which also becomes the next sort key.
						string labelText = myHObj.name = myHObj.obj.name.Substring(myHObj.obj.name.LastIndexOf('/') + 1);
						
						RunLUA luaObj = myHObj.obj.GetComponent<RunLUA>();
						ObjUID uidObj = myHObj.obj.GetComponent<ObjUID>();
						
						if(uidObj != null && uidObj.myUID >= 0)
						{
							uidString = uidObj.myUID.ToString();
						}
						
						if(myHObj.obj.tag != "Untagged")
						{
							tagString = myHObj.obj.tag;
						}
						
						if(luaObj != null && luaObj.editorName != "")
						{
							labelText += " - " + luaObj.editorName;
						}
						
						if(uidString != "")
						{
							labelText += " - " + uidString;
						}
						
						if(tagString != "")
						{
							labelText += " - " + tagString;
						}
						
						myHObj.txt.text = labelText;
					}
					
					if(m_Highlight != null)
					{
						// Only the first row whose object is the editor's selected LE_Object gets
						// the highlight bar, which takes that row's y.
						if(!highlightedObjFound && sObj != null && myHObj.obj != null && sObj.gameObject.GetInstanceID() == myHObj.obj.GetInstanceID())
						{
							if(myHObj.obj.GetInstanceID() != lastObjID)
							{
								if(scrollPanel != null && maxY != startY)
								{
									// Maps the label's depth between startY and the last added row
									// (maxY) onto 1..0, e.g. startY -20, maxY -180 and label -100
									// give 0.5. The scroll jumps only when the selection changes,
									// and a single row (maxY at startY) has nothing to scroll.
									scrollPanel.verticalNormalizedPosition = 1.0f - ((Mathf.Abs(myHObj.label.transform.localPosition.y) - Mathf.Abs(startY)) / (Mathf.Abs(maxY) - Mathf.Abs(startY)));
								}
								lastObjID = myHObj.obj.GetInstanceID();
							}
							
							m_Highlight.transform.localPosition = new Vector3(m_Highlight.transform.localPosition.x, myHObj.label.transform.localPosition.y, m_Highlight.transform.localPosition.z);
							highlightedObjFound = true;
						}
					}
				}
				
				// With no selected row found, the bar is parked at y 1000 and lastObjID is
				// cleared, so selecting the same object again scrolls to it again.
				if(m_Highlight != null && !highlightedObjFound)
				{
					lastObjID = -1;
					m_Highlight.transform.localPosition = new Vector3(m_Highlight.transform.localPosition.x, 1000.0f, m_Highlight.transform.localPosition.z);
				}
				
				updateTimer = 0.0f;
				
			}
			
			updateTimer += 1.0f * Time.deltaTime;
		}
	}
	
	public void hidePanel()
	{
		// m_DebugUpdate also forces a fresh rebuild the next time the panel is shown.
		showEditor = false;
		m_DebugUpdate = true;
		dragIndex = -1;
		clearObjs();
	}
	
	public void togglePanel()
	{
		// Each toggle forces a full rebuild on the next visible frame and cancels any drag in
		// progress.
		showEditor = !showEditor;
		m_DebugUpdate = true;
		dragIndex = -1;
	}
	
	/// <summary>
	/// Also hides the panel and switches off the attached Toggle, then shrinks the content back to
	/// minContentY and moves it to the top.
	/// </summary>
	public void clearObjs()
	{
		if(myToggle != null)
		{
			myToggle.isOn = false;
		}
		
		showEditor = false;
		
		foreach(HierarchyObj myHObj in myObjs)
		{
			if(myHObj.label != null)
			{
				Destroy(myHObj.label);
			}
		}
		myObjs.Clear();
		
		RectTransform c = contentSection.GetComponent<RectTransform>();
		Vector2 v = c.sizeDelta;
		v.y = minContentY;
		c.sizeDelta = v;
		
		Vector3 vR = c.localPosition;
		vR.y = 0.0f;
		c.localPosition = vR;
		
		dragIndex = -1;
	}
	
	/// <summary>
	/// Records the myObjs index of the row whose label is obj; dragIndex is left unchanged when no
	/// label matches.
	/// </summary>
	public void startDrag(GameObject obj)
	{
		int orderCount = 0;
		foreach(HierarchyObj hob in myObjs)
		{
			if(hob.label.GetInstanceID() == obj.GetInstanceID())
			{
				dragIndex = orderCount;
				
				break;
			}
			
			orderCount += 1;
		}
	}
	
	/// <summary>
	/// Finds the row whose label is obj and reparents it relative to the dragged row. Dropping a
	/// row on itself moves it to the root. Dropping it on a row that is not its descendant makes it
	/// a child of that row. Dropping it on its own descendant would create a loop, so both objects
	/// are moved to the root. Each of these outcomes clears dragIndex and requests a relayout.
	/// </summary>
	public void drop(GameObject obj)
	{
		int orderCount = 0;
		foreach(HierarchyObj hob in myObjs)
		{
			if(hob.label.GetInstanceID() == obj.GetInstanceID())
			{
				if(dragIndex == -1)
				{
					break;
				}
				
				if(orderCount == dragIndex)
				{
					// Both the scene Transform and the cached parent uid change, so the next
					// relayout matches the scene.
					hob.obj.transform.parent = null;
					hob.parent = -1;
					
					dragIndex = -1;
					m_UpdateList = true;
					break;
				}
				
				// children holds every descendant, not only direct ones, so loops through deeper
				// levels are caught as well.
				if(!myObjs[dragIndex].children.Contains(hob.uid))
				{
					myObjs[dragIndex].obj.transform.parent = hob.obj.transform;
					myObjs[dragIndex].parent = hob.uid;
					
					dragIndex = -1;
					
					m_UpdateList = true;
					break;
				}
				
				//Reset tree
				myObjs[dragIndex].obj.transform.parent = null;
				myObjs[dragIndex].parent = -1;
				
				hob.obj.transform.parent = null;
				hob.parent = -1;
				
				dragIndex = -1;
				m_UpdateList = true;
				break;
			}
			
			orderCount += 1;
		}
	}
	
	public void unparent()
	{
		foreach(HierarchyObj hob in myObjs)
		{
			// Moves every tracked object to the scene root.
			hob.obj.transform.parent = null;
			hob.parent = -1;
		}
		
		dragIndex = -1;
		
		m_UpdateList = true;
	}
	
	
	/// <summary>
	/// selectObj
	/// </summary>
	/// <param name="obj">Obj.</param>
	public void selectObj(GameObject obj)
	{
		int orderCount = 0;
		foreach(HierarchyObj hob in myObjs)
		{
			if(hob.label.GetInstanceID() == obj.GetInstanceID())
			{
				LE_GUI3dObject gobj = FindObjectOfType<LE_GUI3dObject>();
				if(gobj == null)
				{
					break;
				}
				
				LE_Object sObj = hob.obj.GetComponent<LE_Object>();
				if(sObj == null)
				{
					break;
				}
				
				gobj.SelectObject(sObj);
				
				// Setting lastObjID keeps the list from scrolling to a row that was just clicked,
				// and filling the timer moves the highlight on the next visible frame.
				lastObjID = hob.obj.GetInstanceID();
				updateTimer = updateNameTime;
				
				break;
			}
			
			orderCount += 1;
		}
	}
	
	/// <summary>
	/// Appends hob, then recurses into its direct children in myObjs order, producing a pre-order
	/// list. For example, A with children B (which has child C) and D yields A, B, C, D.
	/// </summary>
	public void ChildDive(HierarchyObj hob, List<HierarchyObj> sorted)
	{
		sorted.Add(hob);
		
		if(hob.directchildren.Count > 0)
		{
			foreach(HierarchyObj other in myObjs)
			{
				if(other.uid == hob.uid)
				{
					continue;
				}
				
				if(hob.directchildren.Contains(other.uid))
				{
					ChildDive(other, sorted);
				}
			}
		}
	}
	
	/// <summary>
	/// Only requests a relayout; the new filter takes effect on the next visible frame.
	/// </summary>
	public void UpdateFilter()
	{
		m_UpdateList = true;
	}
}

/// <summary>
/// Per-row record holding the tracked object, its label and Text, and tree data that is rebuilt on
/// every relayout.
/// </summary>
[System.Serializable]
public class HierarchyObj
{
	public GameObject obj;
	
	/**
	 * parent count
	 **/
	public int parentCount = 0;
	
	/**
	 * Object uid
	 **/
	public int uid = -1;
	
	/**
	 * Object parent uid
	 **/
	 public int parent = -1;

	public GameObject label;
	
	/// <summary>
	/// Display name without its path prefix, used as the sort key.
	/// </summary>
	public string name = "";
	
	public Text txt;
	
	/// <summary>
	/// Uids of immediate children only, while children holds every descendant; both lists are
	/// cleared and refilled on each relayout.
	/// </summary>
	public List<int> directchildren = new List<int>();
	
	public List<int> children = new List<int>();
	
}
