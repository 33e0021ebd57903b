/*
 * Runs a label-matching test whose questions pair up to four terms with descriptions. setLM loads
 * a LabelMatch, resets the counters and calls PopulateAnswers. That method shows the current
 * question with terms and descriptions shuffled separately, and stores the correct pairs in
 * answers, keyed by term text. ButtonClicked links a term slot to a description slot in term1Desc
 * to term4Desc, and Update shows the matching MatchTerm line. SubmitAnswer scores the question
 * once every term is linked, then moves to the next one. After the last question, Update calls
 * ExitTest, which reports the fraction answered correctly.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One drawable link between term slot TermNo and description slot DescNo, both 1-based. Update
/// turns myObj on only while that term is linked to that description.
/// </summary>
[System.Serializable]
public class MatchTerm
{
    public GameObject myObj;
    public int TermNo;
    public int DescNo;
}

public class XMLM : MonoBehaviour
{
    [SerializeField]
    private List<Text> myTerms = new List<Text>();
    [SerializeField]
    private List<Text> myDescriptions = new List<Text>();
    [SerializeField]
    private List<MatchTerm> myLines = new List<MatchTerm>();
    [SerializeField]
    private List<GameObject> myButtons = new List<GameObject>();
    [SerializeField]
    private GameObject myPanel;
    [SerializeField]
    private Text label;

    /// <summary>
    /// Correct pairs of the current question, with term text as the key and description text as the
    /// value. Scoring compares text because the slots on screen are shuffled.
    /// </summary>
    private Dictionary<string, string> answers = new Dictionary<string, string>();

    /// <summary>
    /// Each termNDesc holds the 1-based description slot linked to displayed term N, or 0 while
    /// that term is unlinked. ButtonClicked keeps any description on at most one term.
    /// </summary>
    private int term1Desc = 0;
    private int term2Desc = 0;
    private int term3Desc = 0;
    private int term4Desc = 0;
    /// <summary>
    /// Pending first click: 0 for none, -N after picking term N, and +N after picking description
    /// N.
    /// </summary>
    private int pick4TD = 0; // line 1-4

    private LabelMatch myTest = new LabelMatch();
    private int currQuestion = 0;
    private int countCorrect = 0;

    /// <summary>
    /// inQ is true only while a question is on screen, so SubmitAnswer does nothing between
    /// questions and after the last one.
    /// </summary>
    private bool inQ = false;
    private bool wasInQ = false;

    [SerializeField]
    private XMRetry retryNext;

    [SerializeField]
    private bool m_DebugTest = false;

    void Awake()
    {
        if (myPanel != null)
        {
            myPanel.SetActive(false);
        }
    }

    public void setLM(string module = "")
    {
        myTest = LevelHandler.GetLM(module);
        wasInQ = false;
        inQ = false;
        if (myTest != null && myTest.questions.Count > 0)
        {
            LevelHandler.InTestModule = true;
            LevelHandler.SetTestModule(module);
            currQuestion = 0;
            countCorrect = 0;
            answers.Clear();
            if (myPanel != null)
            {
                myPanel.SetActive(true);
            }
            PopulateAnswers();
        }
    }

    void Update()
    {
        if (m_DebugTest && !LevelHandler.InTestModule)
        {
            setLM("Terminology2");
            m_DebugTest = false;
        }

        // Lines are refreshed here every frame from the termNDesc values, and SubmitAnswer reads
        // their active state, so it sees the links as of the latest Update. The > 0 checks keep
        // unlinked terms from showing a line.
        foreach (MatchTerm line in myLines)
        {
            bool showLine = false;
            if(line.TermNo == 1 && line.DescNo == term1Desc && term1Desc > 0)
            {
                showLine = true;
            } else if(line.TermNo == 2 && line.DescNo == term2Desc && term2Desc > 0){
                showLine = true;
            } else if(line.TermNo == 3 && line.DescNo == term3Desc && term3Desc > 0){
                showLine = true;
            } else if(line.TermNo == 4 && line.DescNo == term4Desc && term4Desc > 0){
                showLine = true;
            }
            if(showLine)
            {
                if(!line.myObj.activeInHierarchy)
                {
                    line.myObj.SetActive(true);
                }
            } else if(line.myObj.activeInHierarchy)
            {
                line.myObj.SetActive(false);
            }
            
        }

        if (myTest == null || myTest.questions.Count <= 0)
        {
            if (myPanel.activeInHierarchy)
            {
                countCorrect = 0;
                ExitTest();
            }
        }
        else
        {
            // Once SubmitAnswer moves past the last question, this ends the test. ExitTest sets
            // currQuestion back to 0, so this call fires only once.
            if (currQuestion >= myTest.questions.Count)
            {
                ExitTest();
            }
        }
    }

    private void ExitTest()
    {
        currQuestion = 0;
        inQ = false;
        term1Desc = 0;
        term2Desc = 0;
        term3Desc = 0;
        term4Desc = 0;
        answers.Clear();
        if (myPanel != null)
        {
            myPanel.SetActive(false);
        }
        if (label != null)
        {
            label.text = "";
        }
        foreach (MatchTerm line in myLines)
        {
            if (line.myObj != null)
            {
                line.myObj.SetActive(false);
            }
        }
        foreach (Text t in myTerms)
        {
            t.text = "";
        }
        foreach (Text t in myDescriptions)
        {
            t.text = "";
        }
        foreach (GameObject l in myButtons)
        {
            l.SetActive(false);
        }

        //record results
        float percent = 0f;
        if (myTest != null && myTest.questions.Count > 0)
        {
            // The score is the fraction of questions answered correctly. With 3 of 4 right,
            // percent is 0.75.
            percent = (countCorrect * 1f / (myTest.questions.Count * 1f));
        }

        bool wasInTest = false;
        // Results are sent only while the test flag is set, and the flag is cleared right after. A
        // second call therefore neither reports again nor notifies retryNext.
        if (LevelHandler.InTestModule)
        {
            LevelHandler.SetUserResults(percent, "", "");
            wasInTest = true;
        }
        countCorrect = 0;
        LevelHandler.InTestModule = false;

        if (wasInTest && retryNext != null)
        {
            retryNext.TestResults();
        }
    }

    /// <summary>
    /// Clears every slot, button, line and link, then shows the question at currQuestion if it is
    /// in range. Otherwise everything stays blank and inQ stays false.
    /// </summary>
    private void PopulateAnswers()
    {
        inQ = false;
        answers.Clear();

        term1Desc = 0;
        term2Desc = 0;
        term3Desc = 0;
        term4Desc = 0;
        pick4TD = 0;

        if (label != null)
        {
            label.text = "";
        }
        foreach (Text t in myTerms)
        {
            t.text = "";
        }
        foreach (Text t in myDescriptions)
        {
            t.text = "";
        }
        foreach (GameObject l in myButtons)
        {
            l.SetActive(false);
        }
        foreach (MatchTerm line in myLines)
        {
            if (line.myObj != null)
            {
                line.myObj.SetActive(false);
            }
        }

        if (myTest.questions.Count > currQuestion)
        {
            if (label != null)
            {
                label.text = myTest.questions[currQuestion].label;
            }

            List<string> tempLeft = new List<string>();
            List<string> tempRight = new List<string>();

            // Terms and descriptions are read as parallel lists, so descriptions needs at least as
            // many entries as terms. Each term text also becomes a key in answers.
            for (int i = 0; i < myTest.questions[currQuestion].terms.Count; ++i)
            {
                tempLeft.Add(myTest.questions[currQuestion].terms[i]);
                tempRight.Add(myTest.questions[currQuestion].descriptions[i]);
                answers.Add(myTest.questions[currQuestion].terms[i], myTest.questions[currQuestion].descriptions[i]);
            }

            // One button is shown per pair, up to four, taken from the start of myButtons.
            if (answers.Count >= 1)
            {
                myButtons[0].SetActive(true);
            }
            if (answers.Count >= 2)
            {
                myButtons[1].SetActive(true);
            }
            if (answers.Count >= 3)
            {
                myButtons[2].SetActive(true);
            }
            if (answers.Count >= 4)
            {
                myButtons[3].SetActive(true);
            }

            // The two sides are shuffled independently, so a term's slot number says nothing about
            // where its description landed. myTerms and myDescriptions need an entry for every
            // pair.
            LevelHandler.Shuffle(tempLeft);
            LevelHandler.Shuffle(tempRight);
            for (int i = 0; i < tempLeft.Count; ++i)
            {
                myTerms[i].text = tempLeft[i];
                myDescriptions[i].text = tempRight[i];
            }
            inQ = true;
        }
    }

    public void SubmitAnswer()
    {
        if (inQ)
        {
            // linesNo counts active lines. A term links to one description and a description to at
            // most one term, so this equals the number of linked terms.
            int linesNo = 0;
            Dictionary<string, string> mySel = new Dictionary<string, string>();

            foreach (MatchTerm line in myLines)
            {
                if (line.myObj.activeInHierarchy)
                {
                    ++linesNo;
                    // Records the texts now shown in the linked slots. For example, a line with
                    // TermNo 2 and DescNo 3 pairs myTerms[1].text with myDescriptions[2].text.
                    mySel.Add(myTerms[line.TermNo - 1].text, myDescriptions[line.DescNo - 1].text);
                }
            }

            bool anyWrong = false;
            foreach (KeyValuePair<string, string> pair in mySel)
            {
                if (answers[pair.Key] != pair.Value)
                {
                    anyWrong = true;
                    break;
                }
            }
            // A question counts only when every term is linked and every link agrees with answers.
            if (!anyWrong && linesNo >= answers.Count)
            {
                ++countCorrect;
            }

            // With fewer links than pairs, nothing happens and the question stays on screen for
            // more linking.
            if (linesNo >= answers.Count)
            {
                ++currQuestion;
                PopulateAnswers();
            }

        }
    }

    /// <summary>
    /// Negative btn values pick term slots and positive ones pick description slots. The first
    /// click is held in pick4TD, and a second click of the opposite sign makes the link. Clicking
    /// the same kind twice replaces the pending pick. For example, -2 then 3 sets term2Desc to 3
    /// and clears any other term that held description 3.
    /// </summary>
    public void ButtonClicked(int btn)
    {
        if (pick4TD >= 0 && btn > 0)
        { //setting answer
            pick4TD = btn;
            return;
        }
        else if (pick4TD <= 0 && btn < 0)
        { // finding relationship
            pick4TD = btn;
            return;
        }
        //else, we've made a change!
        btn = Mathf.Abs(btn);
        // The pick4TD branches handle a term picked first, where btn is now the description
        // number. The btn branches below handle a description picked first, where btn is the term
        // number and pick4TD is the description.
        if (pick4TD == -4)
        {
            term4Desc = btn;
            //clean up
            if (term1Desc == btn)
            {
                term1Desc = 0;
            }
            if (term2Desc == btn)
            {
                term2Desc = 0;
            }
            if (term3Desc == btn)
            {
                term3Desc = 0;
            }
        }
        else if (pick4TD == -3)
        {
            term3Desc = btn;
            //clean up
            if (term1Desc == btn)
            {
                term1Desc = 0;
            }
            if (term2Desc == btn)
            {
                term2Desc = 0;
            }
            if (term4Desc == btn)
            {
                term4Desc = 0;
            }
        }
        else if (pick4TD == -2)
        {
            term2Desc = btn;
            //clean up
            if (term1Desc == btn)
            {
                term1Desc = 0;
            }
            if (term3Desc == btn)
            {
                term3Desc = 0;
            }
            if (term4Desc == btn)
            {
                term4Desc = 0;
            }
        }
        else if (pick4TD == -1)
        {
            term1Desc = btn;
            //clean up
            if (term2Desc == btn)
            {
                term2Desc = 0;
            }
            if (term3Desc == btn)
            {
                term3Desc = 0;
            }
            if (term4Desc == btn)
            {
                term4Desc = 0;
            }
        }
        else if (btn == 1)
        {
            term1Desc = pick4TD;
            //clean up
            if (term2Desc == pick4TD)
            {
                term2Desc = 0;
            }
            if (term3Desc == pick4TD)
            {
                term3Desc = 0;
            }
            if (term4Desc == pick4TD)
            {
                term4Desc = 0;
            }
        }
        else if (btn == 2)
        {
            term2Desc = pick4TD;
            //clean up
            if (term1Desc == pick4TD)
            {
                term1Desc = 0;
            }
            if (term3Desc == pick4TD)
            {
                term3Desc = 0;
            }
            if (term4Desc == pick4TD)
            {
                term4Desc = 0;
            }
        }
        else if (btn == 3)
        {
            term3Desc = pick4TD;
            //clean up
            if (term1Desc == pick4TD)
            {
                term1Desc = 0;
            }
            if (term2Desc == pick4TD)
            {
                term2Desc = 0;
            }
            if (term4Desc == pick4TD)
            {
                term4Desc = 0;
            }
        }
        else if (btn == 4)
        {
            term4Desc = pick4TD;
            //clean up
            if (term1Desc == pick4TD)
            {
                term1Desc = 0;
            }
            if (term2Desc == pick4TD)
            {
                term2Desc = 0;
            }
            if (term3Desc == pick4TD)
            {
                term3Desc = 0;
            }
        }

        //reset!
        pick4TD = 0;
    }
}
