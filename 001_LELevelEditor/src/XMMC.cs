/*
 * Runs a multiple-choice test inside the current scene. setMC loads the questions from
 * LevelHandler and shows the first one. Each SubmitAnswer with a ticked option scores that option
 * against the stored answer and moves to the next question. Once the index passes the last
 * question, Update calls ExitTest, which hides the panel, reports the fraction correct to
 * LevelHandler and opens the retry panel. LevelHandler.InTestModule marks a test in progress; it
 * gates the debug start and whether results are reported.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Xml.Serialization;

public class XMMC : MonoBehaviour
{
    //references to all the UI elements that make up the test and result panels
    [SerializeField]
    private List<Text> myOptions = new List<Text>();
    [SerializeField]
    private List<Toggle> myAnswers = new List<Toggle>();
    [SerializeField]
    private GameObject myPanel;
    [SerializeField]
    private Text label;

    //state of the current test
    private int currQuestion;
    private int countCorrect;
    /// <summary>
    /// True only while a question is shown and can be answered; clicks at other times are ignored.
    /// </summary>
    private bool inQ = false;
    private bool wasInQ = false;
    private string answer = "";

    private MultipleChoice myTest = new MultipleChoice();
    [SerializeField]
    private XMRetry retryNext;
    [SerializeField]
    private bool m_DebugTest = false;

    private void Awake()
    {
        if(myPanel != null)
            myPanel.SetActive(false);
    }

    //parse the links from the database and load the current level
    public void setMC(string module = "")
    {
        // A null or empty test leaves the panel hidden and InTestModule unchanged.
        myTest = LevelHandler.GetMC(module);
        
        wasInQ = false;

        inQ = false;

        if (myTest != null && myTest.questions.Count > 0)
        {
            LevelHandler.InTestModule = true;
            LevelHandler.SetTestModule(module);
            currQuestion = 0;
            countCorrect = 0;
            answer = "";
            if (myPanel != null)
                myPanel.SetActive(true);
            PopulateAnswers();
        }
    }

    
private void Update()
    {
        if(m_DebugTest && !LevelHandler.InTestModule)
        {
            setMC("PreTestPhysio");
            m_DebugTest = false;
        }

        // If the test is gone while the panel is still visible, the panel is closed with a score
        // of zero.
        if (myTest == null || myTest.questions.Count <= 0)
        { 
            if (myPanel.activeInHierarchy)
            {
                countCorrect = 0;
                ExitTest();
                return;
            }
        }

        if (myTest != null && myTest.questions.Count >0)
        {
            // SubmitAnswer moves the index past the last question, and that is the signal that the
            // test has ended.
            if (currQuestion >= myTest.questions.Count)
            {
                ExitTest();
            }
        }
    }

    private void ExitTest()
    {
        currQuestion = 0;
        answer = "";
        inQ = false;
        if (myPanel != null)
            myPanel.SetActive(false);
        if (label != null)
            label.text = "";
        foreach (Text t in myOptions)
        {
            t.text = "";
        }

        foreach (Toggle t in myAnswers)
        {
            t.isOn = false;
        }

        float perc = 0.0f;
        if (myTest != null && myTest.questions.Count > 0)
        {
            // The score is a fraction, not a percentage: 3 correct out of 4 questions gives 0.75.
            perc = (countCorrect*1.0f) / ((myTest.questions.Count*1.0f));
        }

        bool wasInTest = false;
        // Results are recorded and the retry panel is opened only when a test was in progress, so
        // closing with no active test reports nothing.
        if (LevelHandler.InTestModule)
        {
            LevelHandler.SetUserResults(perc, "", "");
            wasInTest = true;
        }

        countCorrect = 0;

        LevelHandler.InTestModule = false;

        if (wasInTest && retryNext != null)
        {
            retryNext.TestResults();
        }
    }

    //given our current question, get the text and answers
    private void PopulateAnswers()
    {
        inQ = false;

        if (label != null)
            label.text = "";

        foreach (Text t in myOptions)
        {
            t.text = "";
        }

        foreach (Toggle t in myAnswers)
        {
            t.isOn = false;
        }

        if (myTest.questions.Count > currQuestion)
        {
            if (label != null)
                label.text = myTest.questions[currQuestion].label;
            for (int i = 0; i < myTest.questions[currQuestion].options.Count; i++)
            {
                myOptions[i].text = myTest.questions[currQuestion].options[i];
            }

            answer = myTest.questions[currQuestion].answer;

            // Toggles whose option text is blank are hidden, so a three-option question on a
            // four-row panel shows three toggles.
            for (int i = 0; i < myAnswers.Count; i++)
            {
                if (myOptions[i].text == "")
                {
                    myAnswers[i].gameObject.SetActive(false);
                }
                else
                {
                    myAnswers[i].gameObject.SetActive(true);
                }

            }
            
            inQ = true;
        }
    }
    
    /// <summary>
    /// Makes the toggles behave as a single choice: all are cleared, then only the clicked one is
    /// set, and only while a question is shown.
    /// </summary>
    public void ToggleChanged(int number)
    {
        foreach (Toggle t in myAnswers)
        {
            t.isOn = false;
        }

        if (inQ)
        {
            if (myAnswers.Count > number)
            {
                myAnswers[number].isOn = true;
            }
        }
    }

    //called when we are in a test, and the submit button is clicked
    public void SubmitAnswer()
    {
        if (inQ)
        {
            bool foundAns = false;
            // The first ticked toggle is taken as the answer, and its label must match the stored
            // answer exactly to count. If nothing is ticked, the question stays on screen.
            for (int i = 0; i < myOptions.Count; i++)
            {
                if (myAnswers[i].isOn)
                {
                    foundAns = true;
                    if (myOptions[i].text == answer)
                    {
                        countCorrect++;
                    }
                    break;
                }
            }

            if (foundAns)
            {
                currQuestion++;
                PopulateAnswers();
            }
        }
    }
}
