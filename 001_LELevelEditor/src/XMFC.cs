/*
 * Runs a flow-chart ordering test. setFC loads a FlowChart for a module and, when it has stages,
 * turns on the test flag, opens the panel and fills one dropdown per stage. SubmitAnswer accepts
 * the visible picks only when no stage is chosen twice, then calls ExitTest. ExitTest scores all
 * or nothing against correctOrder, reports through LevelHandler.SetUserResults, clears the
 * dropdowns and tells retryNext. Update closes the panel whenever no test with stages is loaded.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class XMFC : MonoBehaviour
{
    [SerializeField]
    private List<Dropdown> myOptions = new List<Dropdown>();
    [SerializeField]
    private GameObject myPanel;
    [SerializeField]
    private XMRetry retryNext;

    [SerializeField]
    private bool m_DebugTest = false;

    /// <summary>
    /// Starts as an empty FlowChart, so Update sees zero stages and keeps the panel closed until
    /// setFC loads one.
    /// </summary>
    private FlowChart myTest = new FlowChart();

    void Awake()
    {
        if(myPanel != null)
        {
            myPanel.SetActive(false);
        }
    }

    public void setFC(string module = "")
    {
        myTest = LevelHandler.GetFC(module);
        // A null or stage-less result leaves the test flag and panel unchanged, and Update then
        // hides the panel if it is showing.
        if (myTest != null && myTest.correctOrder.Count > 0)
        {
            LevelHandler.InTestModule = true;
            LevelHandler.SetTestModule(module);
            if (myPanel != null)
            {
                myPanel.SetActive(true);
            }
            PopulateAnswers();
        }
    }

    void Update()
    {
        if (m_DebugTest && !LevelHandler.InTestModule )
        {
            setFC("Procedure1");
            m_DebugTest = false;
        }

        if (myTest == null || myTest.correctOrder.Count <= 0)
        {
            if(myPanel.activeInHierarchy)
            {
                ExitTest();
            }
        }
    }

    private void PopulateAnswers()
    {
        foreach (Dropdown box in myOptions)
        {
            box.gameObject.SetActive(false);
            box.ClearOptions();
        }

        //fill dropdowns
        int i = 0;
        foreach (Dropdown box in myOptions)
        {
            // Only the first correctOrder.Count dropdowns are shown. Each gets its own shuffle of
            // every stage, so with stages A, B and C every visible box lists all three in its own
            // random order.
            if (myTest.correctOrder.Count > i)
            {
                List<string> temp = new List<string>();
                foreach (string s in myTest.correctOrder)
                {
                    temp.Add(s);
                }
                LevelHandler.Shuffle(temp);
                foreach (string s in temp)
                {
                    box.options.Add(new Dropdown.OptionData(s));
                }
                box.value = -1;
                box.gameObject.SetActive(true);
            }
            ++i;
        }
    }

    private void ExitTest()
    {
        if (myPanel != null)
        {
            myPanel.SetActive(false);
        }

        //record results
        bool wasInTest = false;
        if (myTest != null && myTest.correctOrder.Count > 0 && LevelHandler.InTestModule)
        {
            float percent = 1f;
            // At most five positions are scored. Dropdown i must show correctOrder[i], and one
            // mismatch sets the score to 0.
            int size = Mathf.Min(5, myTest.correctOrder.Count);
            for (int i = 0; i < size; ++i)
            {
                if (myOptions[i].options[myOptions[i].value].text != myTest.correctOrder[i])
                {
                    percent = 0f;
                    break;
                }
            }
            LevelHandler.SetUserResults(percent, "", "");
            wasInTest = true;
        }
        LevelHandler.InTestModule = false;
        foreach (Dropdown box in myOptions)
        {
            box.gameObject.SetActive(false);
            box.ClearOptions();
        }

        if (wasInTest && retryNext != null)
        {
            retryNext.TestResults();
        }
    }

    public void SubmitAnswer()
    {
        bool errorResult = false;
        List<string> answers = new List<string>();

        foreach (Dropdown box in myOptions)
        {
            if (box.gameObject.activeInHierarchy)
            {
                // A stage chosen in two boxes stops the submission, and the panel stays open so
                // the choice can be changed.
                if (answers.Contains(box.options[box.value].text))
                {
                    errorResult = true;
                    break;
                }
                answers.Add(box.options[box.value].text);
            }
        }

        if (!errorResult)
        {
            ExitTest();
        }
    }
}
