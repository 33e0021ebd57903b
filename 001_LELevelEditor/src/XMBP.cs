using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

/// <summary>
/// Runs a branching-path test. Each point shows a task with up to three exit labels. Choosing an
/// exit jumps to the named point, and "END" records the result and closes the panel.
/// </summary>
public class XMBP : MonoBehaviour
{
	[SerializeField]
	private List<Text> myOptions = new List<Text>();
	
	[SerializeField]
	private GameObject myPanel;
	
	[SerializeField]
	private Text label;
	private int currPoint = 0;
	private BranchingPath myTest = new BranchingPath();
	
	[SerializeField]
	private XMRetry retryNext;
	
	[SerializeField]
	private bool m_DebugTest = false;

	/// <summary>
	/// Awake is called when the script instance is being loaded.
	/// </summary>
	void Awake()
	{
		if(myPanel != null)
		{
			myPanel.SetActive(false);
		}
	}
	
	/// <summary>
	/// setBP
	/// </summary>
	/// <param name="module">Module.</param>
	public void setBP(string module = "")
	{
		myTest = LevelHandler.GetBP(module);
		
		//Only do test with points
		if(myTest != null && myTest.points.Count > 0)
		{
			LevelHandler.InTestModule = true;
			LevelHandler.SetTestModule(module);
			
			currPoint = 0;
			if(myPanel != null)
			{
				myPanel.SetActive(true);
			}
			
			LoadPoint();
		}
	}
	
	/// <summary>
	/// Update is called every frame, if the MonoBehaviour is enabled.
	/// </summary>
	void Update()
	{
		if(m_DebugTest && !LevelHandler.InTestModule)
		{
			setBP("Dialogue1");
			
			m_DebugTest = false;
		}
		
		//ExitTest if test is empty
		if(myTest == null || myTest.points.Count <= 0)
		{
			if(myPanel != null && myPanel.activeInHierarchy)
			{
				ExitTest();
			}
		}
	}
	
	/// <summary>
	/// Loads the point.
	/// </summary>
	private void LoadPoint()
	{
		if(myTest.points.Count > currPoint)
		{
			BPPoint point = myTest.points[currPoint];
			
			if(label != null)
			{
				label.text = point.task;
			}
			
			foreach(Text option in myOptions)
			{
				option.text = "";
			}
			
			int exitCount = 0;
			
			foreach(BPExit exit in point.exits)
			{
				// Exits beyond the third are not shown, and myOptions must hold at least three
				// texts.
				if(exitCount < 3)
				{
					myOptions[exitCount].text = exit.label;
					
					exitCount += 1;
				}
			}
			
			LevelHandler.SetBranchPathPoint(point.name);
		}
	}
	
	/// <summary>
	/// ExitTest
	/// </summary>
	private void ExitTest()
	{
		if(myPanel != null)
		{
			myPanel.SetActive(false);
		}
		
		foreach(Text option in myOptions)
		{
			option.text = "";
		}
		
		currPoint = 0;
		
		bool doneTest = false;
		if(LevelHandler.InTestModule)
		{
			// Completing the test always records a score of 1.0.
			LevelHandler.SetUserResults(1.0f, "", "");
			doneTest = true;
		}
		
		LevelHandler.InTestModule = false;
	
		LevelHandler.SetBranchPathPoint("END");
		
		if(doneTest && retryNext != null)
		{
			retryNext.TestResults();
		}
	}
	
	public void ChooseExit(int exit)
	{
		if(myTest.points.Count > currPoint)
		{
			BPPoint point = myTest.points[currPoint];
			
			// A button past the point's exits does nothing. "END" is checked before the label, so
			// it works even when the option is blank.
			if(exit < point.exits.Count && point.exits[exit].point == "END")
			{
				ExitTest();
				return;
			}
			
			if(myOptions[exit].text != "")
			{
				string gotoPoint = point.exits[exit].point;
				// An unknown target name falls back to the first point.
				currPoint = 0;
				
				for(int x = 0; x < myTest.points.Count; x++)
				{
					if(myTest.points[x].name == gotoPoint)
					{
						currPoint = x;
						break;
					}
				}
				
				LoadPoint();
			}
		}
	}
}
