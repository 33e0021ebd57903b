/*
 * When doSave is ticked, the database returned by LevelHandler.XMDB() is written to an XML file
 * under the streaming assets folder. The write is a single pass of hand-built elements: Users,
 * then TestModules, then TestResults, then Classes, all inside one XMLDB root. Each test module's
 * body depends on its type code. The outcome is reported as "done" or "error" in the log field,
 * which is serialized so it can be seen in the Inspector.
 */
using System;
using System.IO;
using System.Security;
using UnityEngine;
using UnityEngine.UI;

public class DebugXML : MonoBehaviour
{
    /// <summary>
    /// The path is relative to Application.streamingAssetsPath.
    /// </summary>
    [SerializeField] private string XMLFile = "XML/database2.xml";
    [SerializeField] private bool doSave;
    [SerializeField] private string log = "";

    void Update()
    {
        if (doSave == true)
        {
            // doSave is cleared before any work, so each tick produces one write attempt even when
            // that attempt fails.
            log = "";
            doSave = false;
            XMDB myDB = new XMDB();
            try
            {
                // append is false, so any existing file is overwritten. A missing XML folder makes
                // the constructor throw, which ends in the catch with log set to "error".
                using (StreamWriter outputFile = new StreamWriter(Path.Combine(Application.streamingAssetsPath, XMLFile), false))
                {
                    // The data is fetched after the file has been opened. If fetching or writing
                    // throws, the file keeps only what was written before the exception.
                    myDB = LevelHandler.XMDB();

                    // Text values are escaped, so a name holding "<" or "&" still parses.
                    outputFile.WriteLine(@"<?xml version=""1.0"" encoding=""UTF-8""?>");
                    outputFile.WriteLine("<XMLDB>");

                    outputFile.WriteLine("<Users>");
                    foreach (var u in myDB.users)
                    {
                        outputFile.WriteLine("<User>");
                        outputFile.WriteLine("<TestID>" + SecurityElement.Escape(u.testID) + "</TestID>");
                        outputFile.WriteLine("<Name>" + SecurityElement.Escape(u.name) + "</Name>");
                        outputFile.WriteLine("<DateOfBirth>" + SecurityElement.Escape(u.dob) + "</DateOfBirth>");
                        outputFile.WriteLine("<Gender>" + SecurityElement.Escape(u.gender) + "</Gender>");
                        outputFile.WriteLine("<PassHash>" + SecurityElement.Escape(u.passHash) + "</PassHash>");
                        outputFile.WriteLine("<Class>" + SecurityElement.Escape(u.className) + "</Class>");
                        outputFile.WriteLine("</User>");
                    }
                    outputFile.WriteLine("</Users>");

                    outputFile.WriteLine("<TestModules>");
                    foreach (var t in myDB.tests)
                    {
                        outputFile.WriteLine("<TestModule>");
                        outputFile.WriteLine("<ModuleID>" + SecurityElement.Escape(t.moduleID) + "</ModuleID>");
                        // Type codes match case-insensitively, so "MC" and "mc" behave the same. A
                        // code other than the four below writes no ModuleType or body, but
                        // PassRate and AllowRetake are still written.
                        switch (t.type.ToLower())
                        {
                            case "mc":
                                // The written type names differ from the stored codes: mc becomes
                                // MC, bp becomes BRANCHINGPATH, fc becomes FLOWCHART and lm
                                // becomes LABELMATCH.
                                outputFile.WriteLine("<ModuleType>MC</ModuleType>");
                                outputFile.WriteLine("<Questions>");
                                foreach (var q in t.mc.questions)
                                {
                                    outputFile.WriteLine("<Question>");
                                    outputFile.WriteLine("<Label>" + SecurityElement.Escape(q.label) + "</Label>");
                                    outputFile.WriteLine("<Options>");
                                    foreach (var o in q.options)
                                    {
                                        outputFile.WriteLine("<Option>" + SecurityElement.Escape(o) + "</Option>");
                                    }
                                    outputFile.WriteLine("</Options>");
                                    outputFile.WriteLine("<Answer>" + SecurityElement.Escape(q.answer) + "</Answer>");
                                    outputFile.WriteLine("</Question>");
                                }
                                outputFile.WriteLine("</Questions>");
                                break;
                            case "bp":
                                outputFile.WriteLine("<ModuleType>BRANCHINGPATH</ModuleType>");
                                outputFile.WriteLine("<Points>");
                                // Each point lists its exits. ExitPoint holds the exit's point
                                // value as written, escaped, with no check that it names a listed
                                // point.
                                foreach(var p in t.bp.points)
                                {
                                    outputFile.WriteLine("<Point>");
                                    outputFile.WriteLine("<Name>" + SecurityElement.Escape(p.name) + "</Name>");
                                    outputFile.WriteLine("<Task>" + SecurityElement.Escape(p.task) + "</Task>");
                                    outputFile.WriteLine("<Exits>");
                                    foreach (var e in p.exits)
                                    {
                                        outputFile.WriteLine("<Exit>");
                                        outputFile.WriteLine("<Label>" + SecurityElement.Escape(e.label) + "</Label>");
                                        outputFile.WriteLine("<ExitPoint>" + SecurityElement.Escape(e.point) + "</ExitPoint>");
                                        outputFile.WriteLine("</Exit>");
                                    }
                                    outputFile.WriteLine("</Exits>");
                                    outputFile.WriteLine("</Point>");
                                }
                                outputFile.WriteLine("</Points>");
                                outputFile.WriteLine("<CorrectPath>");
                                // CorrectPath keeps the list order of correctPath, one
                                // CorrectPoint element per entry.
                                foreach (var pointName in t.bp.correctPath)
                                {
                                    outputFile.WriteLine("<CorrectPoint>" + SecurityElement.Escape(pointName) + "</CorrectPoint>");
                                }
                                outputFile.WriteLine("</CorrectPath>");
                                break;
                            case "fc":
                                outputFile.WriteLine("<ModuleType>FLOWCHART</ModuleType>");
                                outputFile.WriteLine("<Stages>");
                                // A flowchart writes only its correctOrder list, as Stage elements
                                // in list order.
                                foreach (var stage in t.fc.correctOrder)
                                {
                                    outputFile.WriteLine("<Stage>" + SecurityElement.Escape(stage) + "</Stage>");
                                }
                                outputFile.WriteLine("</Stages>");
                                break;
                            case "lm":
                                outputFile.WriteLine("<ModuleType>LABELMATCH</ModuleType>");
                                outputFile.WriteLine("<Questions>");
                                foreach (var q in t.lm.questions)
                                {
                                    outputFile.WriteLine("<Question>");
                                    outputFile.WriteLine("<Label>" + SecurityElement.Escape(q.label) + "</Label>");
                                    outputFile.WriteLine("<Terms>");
                                    // Terms and descriptions are written as two separate lists,
                                    // each in its own list order.
                                    foreach (var o in q.terms)
                                    {
                                        outputFile.WriteLine("<Term>" + SecurityElement.Escape(o) + "</Term>");
                                    }
                                    outputFile.WriteLine("</Terms>");

                                    outputFile.WriteLine("<Descriptions>");
                                    foreach (var o in q.descriptions)
                                    {
                                        outputFile.WriteLine("<Description>" + SecurityElement.Escape(o) + "</Description>");
                                    }
                                    outputFile.WriteLine("</Descriptions>");

                                    outputFile.WriteLine("</Question>");
                                }
                                outputFile.WriteLine("</Questions>");
                                break;
                        }
                        // PassRate and Result are written with plain ToString or concatenation and
                        // are not escaped, unlike the text fields.
                        outputFile.WriteLine("<PassRate>" + t.passRate.ToString() + "</PassRate>");
                        // The bool is stored as 1 or 0.
                        if (t.allowRetake == true)
                        {
                            outputFile.WriteLine("<AllowRetake>1</AllowRetake>");
                        }
                        else
                        {
                            outputFile.WriteLine("<AllowRetake>0</AllowRetake>");
                        }
                        outputFile.WriteLine("</TestModule>");
                    }
                    outputFile.WriteLine("</TestModules>");

                    outputFile.WriteLine("<TestResults>");
                    foreach (var r in myDB.results)
                    {
                        outputFile.WriteLine("<TestResult>");
                        outputFile.WriteLine("<TestID>" + SecurityElement.Escape(r.testID) + "</TestID>");
                        outputFile.WriteLine("<ModuleID>" + SecurityElement.Escape(r.moduleID) + "</ModuleID>");
                        outputFile.WriteLine("<Completed>" + SecurityElement.Escape(r.completed) + "</Completed>");
                        outputFile.WriteLine("<Result>" + r.result + "</Result>");
                        outputFile.WriteLine("</TestResult>");
                    }
                    outputFile.WriteLine("</TestResults>");

                    outputFile.WriteLine("<Classes>");
                    foreach (var cl in myDB.classes)
                    {
                        outputFile.WriteLine("<ClassInfo>");
                        outputFile.WriteLine("<ClassName>" + SecurityElement.Escape(cl.name) + "</ClassName>");
                        outputFile.WriteLine("<LevelOrder>");
                        // The levels keep their list order inside LevelOrder.
                        foreach (var l in cl.levels)
                        {
                            outputFile.WriteLine("<Level>" + SecurityElement.Escape(l) + "</Level>");
                        }
                        outputFile.WriteLine("</LevelOrder>");
                        outputFile.WriteLine("</ClassInfo>");
                    }
                    outputFile.WriteLine("</Classes>");

                    outputFile.WriteLine("</XMLDB>");

                    // "done" is set only after the closing root tag. Disposal, which flushes the
                    // writer, still happens inside the try, so a failure there also yields
                    // "error".
                    log = "done";
                }
            }
            catch
            {
                // The exception detail is discarded; only the word "error" is kept.
                log = "error";
            }
        }
    }
}
