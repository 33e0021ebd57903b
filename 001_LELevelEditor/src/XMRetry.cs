/*
 * Shows the result panel after a test and lets the user move on or take the test again.
 * TestResults sets the pass or fail text and chooses which buttons appear, based on LevelHandler's
 * pass and repeat checks. GoNext moves to the next level and reloads the run scene. Retry restarts
 * the current test module by finding the tagged test object that matches the module's type.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class XMRetry : MonoBehaviour
{
    [SerializeField]
    private GameObject myPanel;
    [SerializeField]
    private Text result;
    [SerializeField]
    private Text next;
    [SerializeField]
    private Text retry;

    [SerializeField]
    private string passText = "Test Passed!";
    [SerializeField]
    private string failText = "Test Failed";

    private void Awake()
    {
        if(myPanel != null)
        {
            myPanel.SetActive(false);
        }
    }

    /// <summary>
    /// Button visibility works out as follows: a pass with a retake allowed shows both buttons, a
    /// fail with a retake shows only Retry, and when no retake is allowed only Next is shown.
    /// </summary>
    public void TestResults()
    {
        if(myPanel != null)
        {
            if (!myPanel.activeInHierarchy)
                myPanel.SetActive(true);
        }
        // Retry is offered only when the module allows a retake.
        bool canRepeat = false;
        bool passed = false;
        if (LevelHandler.ResultPasses(null))
        {
            passed = true;
            if (result != null)
                result.text = passText;
        }
        else
        {
            if (result != null)
                result.text = failText;
        }
        
        if (LevelHandler.CanRepeatLast())
        {
            canRepeat = true;
        }

        if(passed || !canRepeat)
        {
            if (next != null)
            {
                if (!next.gameObject.activeInHierarchy)
                    next.gameObject.SetActive(true);
            }
        }
        else
        {
            if (next != null)
            {
                if (next.gameObject.activeInHierarchy)
                    next.gameObject.SetActive(false);
            }
        }

        if (canRepeat)
        {
            if (retry != null)
            {
                if (!retry.gameObject.activeInHierarchy)
                    retry.gameObject.SetActive(true);
            }
        }
        else
        {
            if (retry != null)
            {
                if (retry.gameObject.activeInHierarchy)
                    retry.gameObject.SetActive(false);
            }
        }
    }

    public void GoNext()
    {
        if (myPanel != null)
        {
            if (myPanel.activeInHierarchy)
                myPanel.SetActive(false);
        }
        // The next level name is read before UpdateLevel(1) runs. "END" is replaced with
        // "xmlogin", and an empty name loads no scene.
        string nextLevel = LevelHandler.GetNextLevelName();
    
        LevelHandler.UpdateLevel(1);
    
        if(nextLevel == "END")
        {
            nextLevel = "xmlogin";
        }
        // The test flags are cleared even when no scene is loaded.
        LevelHandler.InTestModule = false;
        LevelHandler.WasInTest = false;
        if (nextLevel != "")
        {
            LevelHandler.NextLevel = nextLevel;
            if (LevelHandler.WasVR)
            {
                SceneManager.LoadScene("VRScene");
            }
            else
            {
                SceneManager.LoadScene("RunScene");
            }
        }
    }

    public void Retry()
    {
        if (myPanel != null)
        {
            if (myPanel.activeInHierarchy)
                myPanel.SetActive(false);
        }
        // After repeatTest, an empty module name requests the current module. Its type code picks
        // which tagged object and setter restart it; an unknown type or a missing object does
        // nothing.
        LevelHandler.repeatTest();
        XMTestModule nextTest = LevelHandler.GetTestModule("");
        if(nextTest != null)
        {
            if(nextTest.moduleID != "")
            {
                if(nextTest.type == "MC")
                {
                    GameObject mcObj = GameObject.FindWithTag("XMMC");
                    if(mcObj != null)
                    {
                        mcObj.GetComponent<XMMC>().setMC(nextTest.moduleID);
                    }
                }
                else if (nextTest.type == "BP")
                {
                    GameObject bpObj = GameObject.FindWithTag("XMBP");
                    if (bpObj != null)
                    {
                        bpObj.GetComponent<XMBP>().setBP(nextTest.moduleID);
                    }
                }
                else if (nextTest.type == "FC")
                {
                    GameObject fcObj = GameObject.FindWithTag("XMFC");
                    if (fcObj != null)
                    {
                        fcObj.GetComponent<XMFC>().setFC(nextTest.moduleID);
                    }
                }
                else if (nextTest.type == "LM")
                {
                    GameObject lmObj = GameObject.FindWithTag("XMLM");
                    if (lmObj != null)
                    {
                        lmObj.GetComponent<XMLM>().setLM(nextTest.moduleID);
                    }
                }
            }
        }
    }
}
