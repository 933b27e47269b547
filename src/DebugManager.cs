/*
 * Watches for debug key presses every frame and runs developer tools: toggling the cursor, pausing
 * the editor, clearing the UI selection, calling RailSingleton's window and achievement reset, and
 * exporting localization text. Both exports share the myKeys dictionary. Each export replaces it,
 * fills it by walking either the PlayMaker FSMs under the "Playmaker Scripts" object or the
 * cutscene panel graph from the narrative viewer's entry point, then rewrites a per-scene text
 * file under streaming assets with one "key:=value" line per entry. DumpNarrativeBranches first
 * sets page start and end flags on the panels, then reads those flags back to list page names.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net;
using UnityEngine;
using UnityEngine.EventSystems;
using System.Text;
using HutongGames.PlayMaker;
using HutongGames.PlayMaker.Actions;


public class DebugManager : Singleton<DebugManager> {
    private Dictionary<string, string> myKeys;
    /// <summary>
    /// Relies on base.Awake having set instance; the first copy survives scene loads and any later
    /// copy destroys its own GameObject.
    /// </summary>
    protected override void Awake() {
        base.Awake();
        if(instance == this) {
            DontDestroyOnLoad(gameObject);
        } else {
            Destroy(gameObject);
        }
    }
    /// <summary>
    /// M and P are joined by else-if, so a frame handles at most one of them; every other key is
    /// checked on its own, so several tools can fire in the same frame.
    /// </summary>
    private void Update() {
        if (Input.GetKeyDown(KeyCode.M)) {
            Cursor.visible = !Cursor.visible;
        } else if(Input.GetKeyDown(KeyCode.P)) {
            Debug.Break();
        }
        if(Input.GetKeyDown(KeyCode.U)) {
            if(EventSystem.current != null && EventSystem.current.currentSelectedGameObject != null) {
                GameObject currentSelectedGameObject = EventSystem.current.currentSelectedGameObject;
                string selectedGameObject = currentSelectedGameObject.name;
            }
        }
        if (Input.GetKeyDown(KeyCode.Z)) {
            if(EventSystem.current != null && EventSystem.current.currentSelectedGameObject != null) {
                EventSystem.current.SetSelectedGameObject(null);
            }
        }
        if(Input.GetKeyDown(KeyCode.S)) {
            RailSingleton.Instance.ShowWindow();
        }
        if(Input.GetKeyDown(KeyCode.R)) {
            RailSingleton.Instance.ResetAchievements();
        }
        if(Input.GetKeyDown(KeyCode.D)) {
            DumpNarrative();
        }
        if(Input.GetKeyDown(KeyCode.C)) {
            DumpPlayMakerLocalization();
        }
        if(Input.GetKeyDown(KeyCode.G)) {
            // The coroutine is started by its name string, so renaming DownloadPNG would not be
            // caught by the compiler.
            StartCoroutine("DownloadPNG");
        }
    }
    /// <summary>
    /// myKeys is replaced first so keys from an earlier dump are not written again. The old file is
    /// deleted before appending, because AppendAllText would otherwise add to the previous export;
    /// deleting a missing file is not an error, but the export folder must exist.
    /// </summary>
    public void DumpPlayMakerLocalization() {
        myKeys = new Dictionary<string, string>();
        string path = Application.streamingAssetsPath + "/Localization/export/" + Singleton<ShuyanSceneManager>.Instance.GetCurrentSceneName() + ".txt";
        // Recurse
        RecursePlaymaker();
        File.Delete(path);
        foreach(KeyValuePair<string, string> pair in myKeys) {
            File.AppendAllText(path, pair.Key, Encoding.UTF8);
            File.AppendAllText(path, ":=", Encoding.UTF8);
            File.AppendAllText(path, pair.Value, Encoding.UTF8);
            File.AppendAllText(path, "\r\n", Encoding.UTF8);
        }
    }
    /// <summary>
    /// Walks the FSMs with nested loops, not recursion, and needs a "Playmaker Scripts" object in
    /// the scene. Keys are the state name plus the action type, so only the first text of each type
    /// per state name is kept, even across FSMs. For example, two ShowTutorialText actions in state
    /// "Intro" yield just "Intro_ShowTutorialText" with the first text. Newlines become a literal
    /// backslash-n so each value stays on one line of the file.
    /// </summary>
    public void RecursePlaymaker() {
        GameObject myFSMObj = GameObject.Find("Playmaker Scripts");
        PlayMakerFSM[] fsms = myFSMObj.GetComponentsInChildren<PlayMakerFSM>();
        foreach(PlayMakerFSM fsm in fsms) {
            foreach(FsmState state in fsm.FsmStates) {
                
                foreach(FsmStateAction action in state.Actions) {
                    if(action is ShowTutorialText) {
                        ShowTutorialText showText = ((ShowTutorialText)action);
                        string key = state.Name + "_" + "ShowTutorialText";
                        if(!myKeys.ContainsKey(key)) {
                            myKeys.Add(key, showText.Text.Replace("\n", "\\n"));
                        }
                    }

                    if (action is ShowDialogDialog) {
                        ShowDialogDialog showDialog = ((ShowDialogDialog)action);
                        string key = state.Name + "_" + "ShowDialogDialog";
                        if (!myKeys.ContainsKey(key)) {
                            myKeys.Add(key, showDialog.DialogText.Value.Replace("\n", "\\n"));
                        }
                    }
                }
            }
        }
    }
    /// <summary>
    /// Same export steps as DumpPlayMakerLocalization, but the keys come from the cutscene graph
    /// that starts at the viewer's entry point.
    /// </summary>
    public void DumpNarrative() {
        myKeys = new Dictionary<string, string>();
        string path = Application.streamingAssetsPath + "/Localization/export/" + Singleton<ShuyanSceneManager>.Instance.GetCurrentSceneName() + ".txt";
        CutscenePanel root = UNarrativeViewer.instance.cutsceneViewer.entryPoint;
        // Recurse
        RecursePanel(root);
        File.Delete(path);
        foreach(KeyValuePair<string, string> pair in myKeys) {
            File.AppendAllText(path, pair.Key, Encoding.UTF8);
            File.AppendAllText(path, ":=", Encoding.UTF8);
            File.AppendAllText(path, pair.Value, Encoding.UTF8);
            File.AppendAllText(path, "\r\n", Encoding.UTF8);
        }
    }
    /// <summary>
    /// A decider emits one key per choice, made of its name and the choice index: a decider "Pick"
    /// with three choices gives Pick-0, Pick-1 and Pick-2. Any other panel uses its own name and
    /// line, and empty lines are skipped. There is no visited set, so a panel reached by several
    /// paths is walked again, and ContainsKey keeps the first value.
    /// </summary>
    public void RecursePanel(CutscenePanel root) {
        if(root is CutsceneDecider) {
            CutsceneDecider dec = (CutsceneDecider)root;
            int i = 0;
            foreach(CutsceneChoice c in dec.CutsceneChoices) {
                string key = root.name + "-" + i;
                i++;
                if(!myKeys.ContainsKey(key)) {
                    myKeys.Add(key, c.ButtonText.Replace("\n", "\\n"));
                }
            }
        } else {
            if(root != null && !myKeys.ContainsKey(root.name) && root.line != string.Empty) {
                myKeys.Add(root.name, root.line.Replace("\n", "\\n"));
            }
        }
        foreach(CutscenePanel child in root.next) {
            RecursePanel(child);
        }
    }
    /// <summary>
    /// RecursePages must run before DumpPages, because DumpPages only reads the bIsPageStart and
    /// bIsPageEnd flags that RecursePages sets. The page list is then written as one line per page
    /// to a text file named after the current scene.
    /// </summary>
    public void DumpNarrativeBranches() {
        Dictionary<string, CutscenePanel> visited = new Dictionary<string, CutscenePanel>();
        CutscenePanel root = UNarrativeViewer.instance.cutsceneViewer.entryPoint;
        RecursePages(root, true, null, visited);
        List<string> pages = new List<string>();
        DumpPages(root, root.name, pages);
        string[] s = new string[pages.Count];
        int i = 0;
        foreach (string page in pages) {
            s[i] = page;
            i++;
        }

        string txtPath = @"C:\Dev\" + Singleton<ShuyanSceneManager>.Instance.GetCurrentSceneName() + ".txt";
        Debug.Log("File of page name output to " + txtPath);
        File.WriteAllLines(txtPath, s);
    }
    /// <summary>
    /// Carries the name of the latest page-start panel down the graph. Each page-end panel records
    /// "start-end" with slashes turned into underscores and spaces and question marks removed. For
    /// example, start "Act 1" and end "Door?" give "Act1-Door". A panel that both starts and ends a
    /// page gives "X-X".
    /// </summary>
    private void DumpPages(CutscenePanel root, string startName, List<string> pages) {
        string name = startName;
        if (root.bIsPageStart) {
            name = root.name;
        } 
        if (root.bIsPageEnd) {
            string page = name + "-" + root.name;
            page = page.Replace("/", "_").Replace(" ", string.Empty).Replace("?",string.Empty);
            if (!pages.Contains(page)) {
                pages.Add(page);
            }
        }
        foreach(CutscenePanel child in root.next) {
            DumpPages(child, name, pages);
        }
    }
    /// <summary>
    /// A panel starts a page when the caller says so, or when it is reached again from a parent
    /// other than the one recorded on its first visit, that is, a merge point. In that case the
    /// current parent and the recorded parent both become page ends. A panel with zero or several
    /// next panels is a page end, and its children start new pages, while a single-child chain
    /// stays on the same page. A CutsceneLoader child is not descended into, and it makes its
    /// parent a page end.
    /// </summary>
    private void RecursePages(CutscenePanel root, bool bIsPageStart, CutscenePanel parent, Dictionary<string, CutscenePanel> visited) {
        if((visited.ContainsKey(root.name) && visited[root.name] != parent) || bIsPageStart) {
            root.bIsPageStart = true;
            if(parent != null) {
                parent.bIsPageEnd = true;
            }
            if(visited.ContainsKey(root.name) && visited[root.name] != null) {
                visited[root.name].bIsPageEnd = true;
            }
        } else {
            visited[root.name] = parent;
        }
        bool bIsStart = false;
        if (root.next.Length > 1 || root.next.Length == 0) {
            bIsStart = true;
            root.bIsPageEnd = true;
        }
        foreach(CutscenePanel child in root.next) {
            if(child is CutsceneLoader) {
                root.bIsPageEnd = true;
            } else {
                RecursePages(child, bIsStart, root, visited);
            }
        }
    }
    /// <summary>
    /// DownloadFile blocks until the file is saved to persistentDataPath, so the download finishes
    /// before the first yield. Yielding the client only waits one frame before logging.
    /// </summary>
    public IEnumerator DownloadPNG() {
        WebClient client = new WebClient();
        client.DownloadFile("http://downloads.example/comics/Doc1.pdf", Application.persistentDataPath + "/Epsiode1_Comic.pdf");
        yield return client;
        Debug.Log("Download Complete!");
    }
}
