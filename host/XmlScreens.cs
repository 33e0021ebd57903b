/*
 * Builds the XML module screens under the given canvas and connects each one to its component.
 * Build makes the result panel first and passes its XMRetry to the multiple choice, branching
 * path, flow chart and label match screens, so all four report to that one panel; the login screen
 * takes none. Each screen method creates the screen object, adds its component, and builds child
 * objects whose clicks call that component. It then hands the component, followed by name and
 * value pairs, to Wire.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using static Host.Scenes;

namespace Host
{
    // The XML module screens of the game scenes: login, multiple choice, branching path, flow chart, label match and the
    // result panel. Each screen object is active and tagged as the code finds it; its panel is hidden by its own Awake.
    // Buttons are wired as the scene wires them (a click calls the screen's method).
    public static class XmlScreens
    {
        public static void Build(GameObject canvas)
        {
            // Must run before the four question screens, which receive this component.
            XMRetry retry = Retry(canvas);
            Login(canvas);
            MultipleChoice(canvas, retry);
            BranchingPath(canvas, retry);
            FlowChart(canvas, retry);
            LabelMatch(canvas, retry);
        }

        static XMRetry Retry(GameObject canvas)
        {
            GameObject go = Ui("XMRetry", canvas);
            XMRetry retry = go.AddComponent<XMRetry>();
            GameObject panel = Ui("Panel", go);
            // Result is a plain label, while Next and Retry are clickable texts that call GoNext
            // and Retry on this same component.
            Wire(retry, "myPanel", panel, "result", Label("Result", panel),
                "next", Clickable("Next", panel, retry.GoNext), "retry", Clickable("Retry", panel, retry.Retry));
            return retry;
        }

        static void Login(GameObject canvas)
        {
            GameObject go = Ui("XMLogin", canvas, "XMLogin");
            XMLogin login = go.AddComponent<XMLogin>();
            GameObject start = Ui("StartPanel", go), create = Ui("CreatePanel", go);
            // Declared separately so the assignment inside the Wire call fills password before
            // password.gameObject is read. C# evaluates arguments left to right, so the field goes
            // to "password" and its object to "passwordField".
            InputField password;
            Wire(login, "startPanel", start, "createPanel", create, "username", Field("Username", start), "password", password = Field("Password", start),
                "passwordField", password.gameObject, "dob", Field("DateOfBirth", create), "gender", Field("Gender", create),
                "program", Field("Program", create), "yearofstudy", Field("YearOfStudy", create));
            // Masks what the user types into the password field.
            password.contentType = InputField.ContentType.Password;
            Btn("Login", start, login.TryLogin);
            Btn("Create", create, login.TryCreateUser);
            Btn("Cancel", create, login.CancelCreate);
        }

        // Each option: a toggle that only a click sets (through ToggleChanged, so one stays on) and its label.
        static void MultipleChoice(GameObject canvas, XMRetry retry)
        {
            GameObject go = Ui("XMMC", canvas, "XMMC");
            XMMC mc = go.AddComponent<XMMC>();
            GameObject panel = Ui("Panel", go);
            var options = new List<Text>();
            var answers = new List<Toggle>();
            for (int i = 0; i < 4; i++)
            {
                // A fresh copy on each pass: a lambda that captured i itself would see its final
                // value 4 and call ToggleChanged(4) for every option.
                int n = i;
                GameObject option = Ui("Option" + i, panel);
                Toggle toggle = option.AddComponent<Toggle>();
                toggle.interactable = false;
                option.AddComponent<Button>().onClick.AddListener(() => mc.ToggleChanged(n));
                answers.Add(toggle);
                // Added in the same pass as the toggle, so index i in both lists is option i.
                options.Add(Label("Label", option));
            }
            Btn("Submit", panel, mc.SubmitAnswer);
            Wire(mc, "myOptions", options, "myAnswers", answers, "myPanel", panel, "label", Label("Question", panel), "retryNext", retry);
        }

        static void BranchingPath(GameObject canvas, XMRetry retry)
        {
            GameObject go = Ui("XMBP", canvas, "XMBP");
            XMBP bp = go.AddComponent<XMBP>();
            GameObject panel = Ui("Panel", go);
            var exits = new List<Text>();
            for (int i = 0; i < 3; i++)
            {
                int n = i;
                // Exit i calls ChooseExit(i), so the three exits pass 0, 1 and 2.
                exits.Add(Clickable("Exit" + i, panel, () => bp.ChooseExit(n)));
            }
            Wire(bp, "myOptions", exits, "myPanel", panel, "label", Label("Task", panel), "retryNext", retry);
        }

        static void FlowChart(GameObject canvas, XMRetry retry)
        {
            GameObject go = Ui("XMFC", canvas, "XMFC");
            XMFC fc = go.AddComponent<XMFC>();
            GameObject panel = Ui("Panel", go);
            var stages = new List<Dropdown>();
            // Five dropdowns, Stage0 to Stage4, kept in list order; unlike the other question
            // screens, no question label is wired here.
            for (int i = 0; i < 5; i++) stages.Add(Drop("Stage" + i, panel));
            Btn("Submit", panel, fc.SubmitAnswer);
            Wire(fc, "myOptions", stages, "myPanel", panel, "retryNext", retry);
        }

        // Row i holds term i (ButtonClicked(-i-1)) and description i (ButtonClicked(i+1)); line "Line<t><d>" shows a link.
        static void LabelMatch(GameObject canvas, XMRetry retry)
        {
            GameObject go = Ui("XMLM", canvas, "XMLM");
            XMLM lm = go.AddComponent<XMLM>();
            GameObject panel = Ui("Panel", go);
            var terms = new List<Text>();
            var descriptions = new List<Text>();
            var rows = new List<GameObject>();
            var lines = new List<MatchTerm>();
            for (int i = 0; i < 4; i++)
            {
                // One-based so that no id is 0 and the sign alone tells terms from descriptions.
                // For example, row 2 gives n = 3, so its term calls ButtonClicked(-3) and its
                // description ButtonClicked(3).
                int n = i + 1;
                GameObject row = Ui("Row" + i, panel, active: false);
                rows.Add(row);
                terms.Add(Clickable("Term", row, () => lm.ButtonClicked(-n)));
                descriptions.Add(Clickable("Description", row, () => lm.ButtonClicked(n)));
                // Four lines per term give sixteen, named Line11 to Line44. The link from term 2
                // to description 3 is Line23, with TermNo 2 and DescNo 3, stored at list index
                // (2-1)*4 + (3-1) = 6.
                for (int d = 1; d <= 4; d++)
                    lines.Add(new MatchTerm { myObj = Ui("Line" + n + d, panel, active: false), TermNo = n, DescNo = d });
            }
            Btn("Submit", panel, lm.SubmitAnswer);
            Wire(lm, "myTerms", terms, "myDescriptions", descriptions, "myLines", lines, "myButtons", rows,
                "myPanel", panel, "label", Label("Question", panel), "retryNext", retry);
        }

        // A text that is its own button (the code shows and hides the text's object).
        static Text Clickable(string name, GameObject parent, UnityAction click)
        {
            Text text = Label(name, parent);
            // The Button sits on the text's own object, so clicking the text fires the action; the
            // Text is returned so the caller can keep it in its lists.
            text.gameObject.AddComponent<Button>().onClick.AddListener(click);
            return text;
        }
    }
}
