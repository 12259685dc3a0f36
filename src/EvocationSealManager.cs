/*
 * Drives a 3x3 seal puzzle in which the player draws a path through grid nodes, by mouse or
 * gamepad, and submits it for checking. The ordered path lives in sealNodes. NodeClicked appends
 * to it, draws the connecting segment and highlights the nodes that may come next, while
 * NodeSelected and NodeUnselected show and undo a faded preview of the next step. OkSelected
 * compares the path's node indices with the expected list for the current font. It then either
 * unlocks a paragraph or records an error and runs Shake, which ends in ResetSelected fading the
 * drawing out. The gamepad methods move a pointer over uiItems and reuse the same node methods, so
 * mouse and gamepad share one path.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.InputSystem;
using TMPro;

public class EvocationSealManager : MonoBehaviour
{
    /// <summary>
    /// Nodes drawn so far, in drawing order. NodeClicked adds to it and returns early for a node
    /// already present, so an entry never repeats. Each entry after the first must have had its
    /// highlight border active when it was clicked.
    /// </summary>
    private List<GameObject> sealNodes = new List<GameObject>();

    public GameObject okButton;
    public GameObject resetButton;
    /// <summary>
    /// The grid in row-major order, with index = row * 3 + column, so at least nine entries are
    /// needed. On each node, child 0 is the pressed mark and child 1 is the border that marks it as
    /// a legal next step.
    /// </summary>
    public GameObject[] nodes;
    /// <summary>
    /// Connecting lines between adjacent nodes. GetSegment fixes which index belongs to which node
    /// pair, so the array order must match that table.
    /// </summary>
    public GameObject[] segments;
    public TextMeshProUGUI title;

    /// <summary>
    /// Expected positions in nodes for the correct seal. OkSelected uses the Chinese list when the
    /// active font is Chinese and the Latin list otherwise.
    /// </summary>
    public List<int> iposSealNodesLatin;
    public List<int> iposSealNodesChinese;
    public int paragraphToUnlock;
    /// <summary>
    /// Candidates for gamepad navigation; Update passes them to ControllerManager.GetNearestUiItem.
    /// </summary>
    public List<GameObject> uiItems;
    /// <summary>
    /// Item under the gamepad pointer: either an object with an Icon component or one of the nodes.
    /// Each gamepad method branches on which kind it is.
    /// </summary>
    private GameObject selectedUiItem;

    /// <summary>
    /// Starts a fresh drawing: it empties the path and hides both buttons, which NodeClicked fades
    /// back in at one and three nodes. The title comes from localized title entry 11.
    /// </summary>
    public void Init()
    {
        sealNodes.Clear();
        okButton.SetActive(false);
        resetButton.SetActive(false);

        title.text = FindObjectOfType<LocalizableTextsManager>().GetLocalizableTexts().titles[11];
        title.font = FindObjectOfType<LocalizableTextsManager>().GetLocalizableFont(FontId.TITLE);
    }

    /// <summary>
    /// Hides every pressed mark, highlight border and segment at once, without fading, then calls
    /// Init to empty the path and reset the buttons and title.
    /// </summary>
    public void Reset()
    {
        for (int i = 0; i < nodes.Length; i++)
        {
            nodes[i].transform.GetChild(0).gameObject.SetActive(false);
            nodes[i].transform.GetChild(1).gameObject.SetActive(false);
        }

        for (int i = 0; i < segments.Length; i++)
        {
            segments[i].SetActive(false);
        }
        
        Init();
    }

    /// <summary>
    /// Fills fadeInfo with the objects a fade should touch. A fade-in lists the root and the nodes.
    /// A fade-out lists every Image below the root, inactive ones included, so marks, borders and
    /// segments fade too. Text objects below the root are added in both cases.
    /// </summary>
    public void Fade(FadeInfo fadeInfo)
    {
        if (fadeInfo.fadeIn)
        {
            fadeInfo.fadingObjects.Add(gameObject);
            fadeInfo.fadingObjects.AddRange(nodes);
        }
        else
        {
            Image[] images = gameObject.GetComponentsInChildren<Image>(true);
            for (int i = 0; i < images.Length; i++)
            {
                fadeInfo.fadingObjects.Add(images[i].gameObject);
            }
        }

        TextMeshProUGUI[] texts = gameObject.GetComponentsInChildren<TextMeshProUGUI>(true);
        for (int i = 0; i < texts.Length; i++)
        {
            fadeInfo.fadingObjects.Add(texts[i].gameObject);
        }
    }

    /// <summary>
    /// Hover preview of the next step: shows the pressed mark at 0.75 alpha and, once a path
    /// exists, the segment from the last drawn node at 0.5 alpha. A node already in the path is
    /// ignored. With a path started, only a highlighted node gets a preview; with an empty path,
    /// any node does.
    /// </summary>
    public void NodeSelected(GameObject node)
    {
        if (sealNodes.Contains(node))
        {
            return;
        }

        GameObject borderPressed = node.transform.GetChild(1).gameObject;
        if (sealNodes.Count > 0)
        {
            if (!borderPressed.activeSelf)
            {
                return;
            }

            // The highlight check above limits this to nodes that NodeClicked marked as neighbours
            // of the last node, so the pair is one GetSegment lists.
            GameObject segment = GetSegment(GetNodeIndex(sealNodes[sealNodes.Count - 1]), GetNodeIndex(node));
            segment.SetActive(true);
            segment.GetComponent<Image>().color = new Color(1f, 1f, 1f, 0.5f);
        }

        GameObject pressedSign = node.transform.GetChild(0).gameObject;
        FindObjectOfType<SfxsPlayer>().Play(SfxsPlayer.AudioClipId.MOUSE_ENTER_BUTTON);

        pressedSign.SetActive(true);
        pressedSign.GetComponent<Image>().color = new Color(1f, 1f, 1f, 0.75f);
    }

    /// <summary>
    /// Undoes NodeSelected's preview when focus leaves a node, under the same guards. A path node
    /// therefore keeps its mark, and a preview segment is hidden only for a highlighted node.
    /// </summary>
    public void NodeUnselected(GameObject node)
    {
        GameObject pressedSign = node.transform.GetChild(0).gameObject;
        if (sealNodes.Contains(node))
        {
            return;
        }

        GameObject borderPressed = node.transform.GetChild(1).gameObject;
        if (sealNodes.Count > 0)
        {
            if (!borderPressed.activeSelf)
            {
                return;
            }
            GameObject segment = GetSegment(GetNodeIndex(sealNodes[sealNodes.Count - 1]), GetNodeIndex(node));
            segment.SetActive(false);
        }

        pressedSign.SetActive(false);
    }

    /// <summary>
    /// True only when both nodes are in the path and sit next to each other in it, which means a
    /// segment was drawn between them.
    /// </summary>
    private bool AreNodesLinked(GameObject node1, GameObject node2)
    {
        int idxNode1 = sealNodes.IndexOf(node1);
        int idxNode2 = sealNodes.IndexOf(node2);
        if (idxNode1 == -1 || idxNode2 == -1)
        {
            return false;
        }

        return Mathf.Abs(idxNode1 - idxNode2) == 1;
    }

    /// <summary>
    /// Adds the node to the path when the path is empty or the node carries a highlight border. It
    /// draws the segment from the previous node at full opacity, then recomputes which nodes may
    /// follow. The node must be one of nodes, since its row and column come from its index there.
    /// </summary>
    public void NodeClicked(GameObject node)
    {
        if (sealNodes.Contains(node))
        {
            return;
        }

        GameObject borderPressed = node.transform.GetChild(1).gameObject;
        if (sealNodes.Count > 0)
        {
            if (!borderPressed.activeSelf)
            {
                return;
            }
            GameObject segment = GetSegment(GetNodeIndex(sealNodes[sealNodes.Count - 1]), GetNodeIndex(node));
            segment.SetActive(true);
            segment.GetComponent<Image>().color = new Color(1f, 1f, 1f, 1f);
        }

        // The node joins the path before the neighbour scan, so the Contains checks below skip it.
        sealNodes.Add(node);
        
        GameObject pressedSign = node.transform.GetChild(0).gameObject;
        // The first click is silent; each later click, which draws a segment, plays the fading
        // sound.
        if (sealNodes.Count > 1)
        {
            FindObjectOfType<SfxsPlayer>().Play(SfxsPlayer.AudioClipId.FADING);
        }
        pressedSign.SetActive(true);
        pressedSign.GetComponent<Image>().color = new Color(1f, 1f, 1f, 1f);
        borderPressed.SetActive(false);

        int row = GetNodeRow(node);
        int column = GetNodeColumn(node);

        GameObject neighbour = null;
        // Clears every highlight so that only neighbours of the newest node stay selectable;
        // otherwise, borders left around the earlier position would still accept clicks.
        for (int i = 0; i < nodes.Length; i++)
        {
            nodes[i].transform.GetChild(1).gameObject.SetActive(false);
        }
        // Orthogonal neighbours inside the grid that are not yet in the path become legal next
        // steps. From the centre node 4 with nothing else drawn, this highlights 1, 7, 3 and 5.
        if (row > 0)
        {
            neighbour = GetNode(row - 1, column);
            if (!sealNodes.Contains(neighbour))
            {
                SelectNeighbourNode(neighbour);
            }
        }
        if (row < 2)
        {
            neighbour = GetNode(row + 1, column);
            if (!sealNodes.Contains(neighbour))
            {
                SelectNeighbourNode(neighbour);
            }
        }
        if (column > 0)
        {
            neighbour = GetNode(row, column - 1);
            if (!sealNodes.Contains(neighbour))
            {
                SelectNeighbourNode(neighbour);
            }
        }
        if (column < 2)
        {
            neighbour = GetNode(row, column + 1);
            if (!sealNodes.Contains(neighbour))
            {
                SelectNeighbourNode(neighbour);
            }
        }

        // A diagonal step is offered only if no segment joins the two nodes flanking it, so a new
        // diagonal cannot cross one already drawn. From node 4, the top-left target is 0 and the
        // flanking nodes are 3 and 1. If the path went 3 then 1, segment 1-3 exists and 0 stays
        // unhighlighted.
        if (column > 0 && row > 0)
        {
            // top-left diagonal
            GameObject nodeHorizontal = GetNode(row, column - 1);
            GameObject nodeVertical = GetNode(row - 1, column);
            neighbour = GetNode(row - 1, column - 1);
            if (!sealNodes.Contains(neighbour) && !AreNodesLinked(nodeHorizontal, nodeVertical))
            {
                SelectNeighbourNode(neighbour);
            }
        }
        if(column < 2 && row > 0)
        {
            // top-right diagonal
            GameObject nodeHorizontal = GetNode(row, column + 1);
            GameObject nodeVertical = GetNode(row - 1, column);
            neighbour = GetNode(row - 1, column + 1);
            if (!sealNodes.Contains(neighbour) && !AreNodesLinked(nodeHorizontal, nodeVertical))
            {
                SelectNeighbourNode(neighbour);
            }
        }
        if (column > 0 && row < 2)
        {
            // bottom-left diagonal
            GameObject nodeHorizontal = GetNode(row, column - 1);
            GameObject nodeVertical = GetNode(row + 1, column);
            neighbour = GetNode(row + 1, column - 1);
            if (!sealNodes.Contains(neighbour) && !AreNodesLinked(nodeHorizontal, nodeVertical))
            {
                SelectNeighbourNode(neighbour);
            }
        }
        if (column < 2 && row < 2)
        {
            // bottom-right diagonal
            GameObject nodeHorizontal = GetNode(row, column + 1);
            GameObject nodeVertical = GetNode(row + 1, column);
            neighbour = GetNode(row + 1, column + 1);
            if (!sealNodes.Contains(neighbour) && !AreNodesLinked(nodeHorizontal, nodeVertical))
            {
                SelectNeighbourNode(neighbour);
            }
        }

        // show reset and ok buttons
        if (sealNodes.Count == 1)
        {
            FadeInfo fadeInfo = new FadeInfo(true);
            fadeInfo.duration = 0.25f;
            fadeInfo.fadingObjects.Add(resetButton);
            StartCoroutine(FindObjectOfType<FadeManager>().Fade(fadeInfo));
        }

        // Three nodes is the shortest path that reveals the OK button. Both fades run only at the
        // exact count, so later clicks do not repeat them.
        if (sealNodes.Count == 3)
        {
            FadeInfo fadeInfo = new FadeInfo(true);
            fadeInfo.duration = 0.25f;
            fadeInfo.fadingObjects.Add(okButton);
            StartCoroutine(FindObjectOfType<FadeManager>().Fade(fadeInfo));
        }
    }

    /// <summary>
    /// Marks a node as a legal next step; NodeClicked and the hover methods read this border's
    /// active state.
    /// </summary>
    private void SelectNeighbourNode(GameObject node)
    {
        GameObject borderPressed = node.transform.GetChild(1).gameObject;
        borderPressed.SetActive(true);
    }

    /// <summary>
    /// Position of the node in nodes, or -1 if it is absent; GetSegment and OkSelected work on
    /// these indices.
    /// </summary>
    private int GetNodeIndex(GameObject node)
    {
        for (int i = 0; i < nodes.Length; i++)
        {
            if (nodes[i] == node)
            {
                return i;
            }
        }

        return -1;
    }

    /// <summary>
    /// Row from the row-major index: index 5 gives row 1, and GetNodeColumn gives column 2 for the
    /// same node.
    /// </summary>
    private int GetNodeRow(GameObject node)
    {
        for (int i = 0; i < nodes.Length; i++)
        {
            if (nodes[i] == node)
            {
                return i / 3;
            }
        }

        return -1;
    }

    private int GetNodeColumn(GameObject node)
    {
        for (int i = 0; i < nodes.Length; i++)
        {
            if (nodes[i] == node)
            {
                return i % 3;
            }
        }

        return -1;
    }

    /// <summary>
    /// Inverse of GetNodeRow and GetNodeColumn; row and column must each be 0 to 2.
    /// </summary>
    private GameObject GetNode(int row, int column)
    {
        return nodes[row * 3 + column];
    }

    /// <summary>
    /// Looks up the line joining two node indices, in either order. Entries 0 to 5 are horizontal
    /// pairs, 6 to 11 vertical pairs, 12 to 15 diagonals rising to the right (1-3, 2-4, 4-6, 5-7)
    /// and 16 to 19 diagonals falling to the right. Any other pair, including non-adjacent nodes or
    /// -1, gives null.
    /// </summary>
    private GameObject GetSegment(int node1, int node2)
    {
        if (node1 == 0 && node2 == 1 ||
            node2 == 0 && node1 == 1)
        {
            return segments[0];
        }
        else if (node1 == 1 && node2 == 2 ||
            node2 == 1 && node1 == 2)
        {
            return segments[1];
        }
        else if (node1 == 3 && node2 == 4 ||
            node2 == 3 && node1 == 4)
        {
            return segments[2];
        }
        else if (node1 == 4 && node2 == 5 ||
            node2 == 4 && node1 == 5)
        {
            return segments[3];
        }
        else if (node1 == 6 && node2 == 7 ||
            node2 == 6 && node1 == 7)
        {
            return segments[4];
        }
        else if (node1 == 7 && node2 == 8 ||
            node2 == 7 && node1 == 8)
        {
            return segments[5];
        }
        else if (node1 == 0 && node2 == 3 ||
            node2 == 0 && node1 == 3)
        {
            return segments[6];
        }
        else if (node1 == 3 && node2 == 6 ||
            node2 == 3 && node1 == 6)
        {
            return segments[7];
        }
        else if (node1 == 1 && node2 == 4 ||
            node2 == 1 && node1 == 4)
        {
            return segments[8];
        }
        else if (node1 == 4 && node2 == 7 ||
            node2 == 4 && node1 == 7)
        {
            return segments[9];
        }
        else if (node1 == 2 && node2 == 5 ||
            node2 == 2 && node1 == 5)
        {
            return segments[10];
        }
        else if (node1 == 5 && node2 == 8 ||
            node2 == 5 && node1 == 8)
        {
            return segments[11];
        }
        else if (node1 == 3 && node2 == 1 ||
            node2 == 3 && node1 == 1)
        {
            return segments[12];
        }
        else if (node1 == 4 && node2 == 2 ||
            node2 == 4 && node1 == 2)
        {
            return segments[13];
        }
        else if (node1 == 6 && node2 == 4 ||
            node2 == 6 && node1 == 4)
        {
            return segments[14];
        }
        else if (node1 == 7 && node2 == 5 ||
            node2 == 7 && node1 == 5)
        {
            return segments[15];
        }
        else if (node1 == 0 && node2 == 4 ||
            node2 == 0 && node1 == 4)
        {
            return segments[16];
        }
        else if (node1 == 1 && node2 == 5 ||
            node2 == 1 && node1 == 5)
        {
            return segments[17];
        }
        else if (node1 == 3 && node2 == 7 ||
            node2 == 3 && node1 == 7)
        {
            return segments[18];
        }
        else if (node1 == 4 && node2 == 8 ||
            node2 == 4 && node1 == 8)
        {
            return segments[19];
        }
        return null;
    }

    /// <summary>
    /// Coroutine that empties the path and fades out the reset button, the OK button when it is
    /// active, and every visible mark, border and segment in a single 0.25 second fade. When the
    /// fade finishes, a gamepad user gets focus back through GamepadGetFocus.
    /// </summary>
    public IEnumerator ResetSelected()
    {
        // The path is cleared before the fade, so a click during the fade counts as the first node
        // of a new seal.
        sealNodes.Clear();

        FadeInfo fadeRestOut = new FadeInfo(true);
        fadeRestOut.fadeIn = false;
        fadeRestOut.duration = 0.25f;
        fadeRestOut.fadingObjects.Add(resetButton);
        if (okButton.activeSelf)
        {
            fadeRestOut.fadingObjects.Add(okButton);
        }
        for (int i = 0; i < nodes.Length; i++)
        {
            GameObject pressedSign = nodes[i].transform.GetChild(0).gameObject;
            GameObject borderPressed = nodes[i].transform.GetChild(1).gameObject;
            if (pressedSign.activeSelf)
            {
                fadeRestOut.fadingObjects.Add(pressedSign);
            }
            if (borderPressed.activeSelf)
            {
                fadeRestOut.fadingObjects.Add(borderPressed);
            }
        }
        for (int i = 0; i < segments.Length; i++)
        {
            if (segments[i].activeSelf)
            {
                fadeRestOut.fadingObjects.Add(segments[i]);
            }
        }
        yield return StartCoroutine(FindObjectOfType<FadeManager>().Fade(fadeRestOut));

        if (ControllerManager.IsGamepadEnabled())
        {
            GamepadGetFocus();
        }
    }

    /// <summary>
    /// Checks the drawn path against the expected indices. A match unlocks paragraphToUnlock on the
    /// game screen; a mismatch counts an error and starts Shake.
    /// </summary>
    public void OkSelected()
    {
        bool seal_correct = true;
        
        List<int> iposSealNodes = new List<int>();
        if (FindObjectOfType<LocalizableTextsManager>().IsChineseFont())
        {
            iposSealNodes = iposSealNodesChinese;
        }
        else
        {
            iposSealNodes = iposSealNodesLatin;
        }

        // A path of a different length is wrong outright, and equal lengths keep the index loop
        // below within both lists.
        if (sealNodes.Count == iposSealNodes.Count)
        {
            // The seal matches if every node has the expected index, either in drawing order or in
            // mirrored order, so a seal drawn from the other end also matches. With a three-node
            // pattern, position 0 is compared with sealNodes[0] forwards and sealNodes[2] mirrored.
            bool forwards = true;
            bool mirrored = true;
            for (int i = 0; i < iposSealNodes.Count; i++)
            {
                if (GetNodeIndex(sealNodes[i]) != iposSealNodes[i])
                {
                    forwards = false;
                }
                // Example: expected 0, 4, 8 and drawn 8, 4, 0. The forwards read fails at the
                // first entry, while the mirrored read gives 0, 4, 8, so the seal passes.
                if (GetNodeIndex(sealNodes[sealNodes.Count - (i + 1)]) != iposSealNodes[i])
                {
                    mirrored = false;
                }
            }
            seal_correct = forwards || mirrored;
        }
        else
        {
            seal_correct = false;
        }


        if (seal_correct)
        {
            FindObjectOfType<GameScreen>().UnlockEvocationSealParagraph(paragraphToUnlock);
        }
        else
        {
            FindObjectOfType<ScoreManager>().AddError();
            StartCoroutine(Shake());
        }
    }

    /// <summary>
    /// Plays the mistake sound and shakes the drawn nodes and their segments sideways twice with
    /// halving amplitude, with input disabled throughout. It then snaps them back and runs
    /// ResetSelected before input returns. It reads the first captured transform, so the path must
    /// hold at least one node.
    /// </summary>
    private IEnumerator Shake()
    {
        FindObjectOfType<SfxsPlayer>().Play(SfxsPlayer.AudioClipId.MISTAKE);

        float shakeSpeed = 500;
        int maxShakes = 2;

        List<Transform> sealTransforms = new List<Transform>();
        List<float> shakeCentersX = new List<float>();

        // Collects each path node and the segment to the next node, with the x each returns to.
        // The segment lookup pairs consecutive path nodes, which NodeClicked linked.
        for (int i = 0; i < sealNodes.Count; i++)
        {
            sealTransforms.Add(sealNodes[i].transform);
            shakeCentersX.Add(sealNodes[i].transform.position.x);

            if (i < sealNodes.Count - 1)
            {
                var segment = GetSegment(GetNodeIndex(sealNodes[i]), GetNodeIndex(sealNodes[i + 1]));
                var segmentTransform = segment.transform;
                sealTransforms.Add(segmentTransform);
                shakeCentersX.Add(segmentTransform.position.x);
            }
        }

        float shakeDirection = -1;
        float shakeCurrentMagnitude = 10;
        int numShakes = 0;
        FindObjectOfType<InputManager>().DisableAll();
        // Each frame moves every transform at 500 units per second in shakeDirection, clamped to
        // its own centre plus or minus the current magnitude. The first transform alone decides
        // when to turn. Reaching the left limit turns right; reaching the right limit counts a
        // shake, turns left and halves the magnitude, so the swings are 10 units and then 5.
        while (true)
        {
            for (int i = 0; i < sealTransforms.Count; i++)
            {
                float newX = sealTransforms[i].position.x + shakeDirection * shakeSpeed * Time.deltaTime;
                newX = Mathf.Clamp(newX, shakeCentersX[i] - shakeCurrentMagnitude, shakeCentersX[i] + shakeCurrentMagnitude);
                sealTransforms[i].position = new Vector3(newX, sealTransforms[i].position.y, sealTransforms[i].position.z);
            }

            if (shakeDirection == -1 && sealTransforms[0].position.x <= shakeCentersX[0] - shakeCurrentMagnitude)
            {
                shakeDirection = 1;
            }
            else if (shakeDirection == 1 && sealTransforms[0].position.x >= shakeCentersX[0] + shakeCurrentMagnitude)
            {
                numShakes++;
                shakeDirection = -1;
                shakeCurrentMagnitude *= 0.5f;
            }

            // After the second shake everything returns to its recorded x, so no clamped offset
            // remains. Input is enabled only after the reset fade ends.
            if (numShakes == maxShakes)
            {
                for (int i = 0; i < sealTransforms.Count; i++)
                {
                    sealTransforms[i].position = new Vector3(shakeCentersX[i], sealTransforms[i].position.y, sealTransforms[i].position.z);
                }
                yield return StartCoroutine(ResetSelected());
                FindObjectOfType<InputManager>().EnableAll();
                break;
            }

            yield return null;
        }
    }

    #region GamepadMathods

    /// <summary>
    /// Moves the gamepad pointer to the selected item, offset by 20,-20 for Icon items and 10,-10
    /// for nodes, either animated or at once. It then highlights the item; for a node this runs
    /// NodeSelected, so the gamepad shows the same preview as a mouse hover.
    /// </summary>
    IEnumerator UpdatePointer(bool animate)
    {
        Vector2 pointerPosition = Vector2.zero;
        if (selectedUiItem.GetComponent<Icon>() != null)
        {
            pointerPosition = selectedUiItem.transform.position + new Vector3(20, -20, 0);
        }
        else
        {
            pointerPosition = selectedUiItem.transform.position + new Vector3(10, -10, 0);
        }

        if (animate)
        {
            yield return StartCoroutine(FindObjectOfType<ControllerManager>().AnimatePointer(pointerPosition));
        }
        else
        {
            FindObjectOfType<ControllerManager>().MovePointer(pointerPosition);
        }

        if (selectedUiItem.GetComponent<Icon>() != null)
        {
            selectedUiItem.GetComponent<Icon>().Select();
        }
        else
        {
            NodeSelected(selectedUiItem);
        }
    }

    /// <summary>
    /// Makes this seal the gamepad target and shows the pointer. With no item given, focus goes to
    /// the OK button when it is active and otherwise to the first node.
    /// </summary>
    public void GamepadGetFocus(GameObject itemWithFocus = null, bool animate = false)
    {
        ControllerManager.currentTarget = gameObject;

        FindObjectOfType<ControllerManager>().SetPointerVisible(true);

        if (itemWithFocus != null)
        {
            selectedUiItem = itemWithFocus;
        }
        else if (okButton.activeSelf)
        {
            selectedUiItem = okButton;
        }
        else
        {
            selectedUiItem = nodes[0];
        }

        StartCoroutine(UpdatePointer(animate));
    }

    /// <summary>
    /// Gamepad confirm: an Icon item is clicked with the pointer hidden, and a node goes through
    /// NodeClicked just like a mouse click.
    /// </summary>
    void GamepadOk()
    {
        if (selectedUiItem != null)
        {
            if (selectedUiItem.GetComponent<Icon>() != null)
            {
                FindObjectOfType<ControllerManager>().SetPointerVisible(false);
                selectedUiItem.GetComponent<Icon>().Click();
            }
            else
            {
                NodeClicked(selectedUiItem);
            }
        }
    }

    void GamepadRestore()
    {
        GamepadGetFocus();
    }

    /// <summary>
    /// Moves gamepad focus while input is enabled and this seal is the target. A centred stick
    /// resets the ControllerManager timer, and a held stick is throttled by SkipFrame. Otherwise
    /// the nearest uiItem in the stick direction takes focus after the old item is unselected.
    /// </summary>
    private void Update()
    {
        if (!FindObjectOfType<InputManager>().IsInputDisabled())
        {
            if (ControllerManager.IsGamepadEnabled() && ControllerManager.currentTarget == gameObject)
            {
                Vector2 direction = Gamepad.current.leftStick.value.normalized;
                if (direction != Vector2.zero)
                {
                    if (ControllerManager.SkipFrame())
                    {
                        return;
                    }
                }
                else
                {
                    ControllerManager.ResetTimer();
                    return;
                }

                GameObject newItem = ControllerManager.GetNearestUiItem(direction, selectedUiItem, uiItems);
                if (newItem != null)
                {
                    if (selectedUiItem.GetComponent<Icon>() != null)
                    {
                        selectedUiItem.GetComponent<Icon>().Unselect();
                    }
                    else
                    {
                        NodeUnselected(selectedUiItem);
                    }
                    selectedUiItem = newItem;
                    StartCoroutine(UpdatePointer(true));
                }
                else if (ControllerManager.IsRightDirection(direction))
                {
                    if (selectedUiItem.GetComponent<Icon>() != null)
                    {
                        selectedUiItem.SendMessage("Unselect");
                    }
                    else
                    {
                        NodeUnselected(selectedUiItem);
                    }
                    FindObjectOfType<GameScreenPageRight>().GamepadGetFocus(direction, selectedUiItem);
                }
            }
        }
    }

    /// <summary>
    /// Clears the current item's highlight or node preview before the right page handles the page
    /// button, so nothing stays highlighted here.
    /// </summary>
    void GamepadPageButtonRight()
    {
        if (selectedUiItem.GetComponent<Icon>() != null)
        {
            selectedUiItem.SendMessage("Unselect");
        }
        else
        {
            NodeUnselected(selectedUiItem);
        }
        FindObjectOfType<GameScreenPageRight>().GamepadPageButtonRight();
    }

    /// <summary>
    /// Same as GamepadPageButtonRight, for the left page button.
    /// </summary>
    void GamepadPageButtonLeft()
    {
        if (selectedUiItem.GetComponent<Icon>() != null)
        {
            selectedUiItem.SendMessage("Unselect");
        }
        else
        {
            NodeUnselected(selectedUiItem);
        }
        FindObjectOfType<GameScreenPageRight>().GamepadPageButtonLeft();
    }

    /// <summary>
    /// Opens the options page unless it is already the current page, first clearing the current
    /// item's highlight or node preview.
    /// </summary>
    private void OpenMenu()
    {
        if (FindAnyObjectByType<GameScreen>().CurrentPage() == PageType.OPTIONS)
        {
            return;
        }

        if (selectedUiItem != null)
        {
            if (selectedUiItem.GetComponent<Icon>() != null)
            {
                selectedUiItem.SendMessage("Unselect");
            }
            else
            {
                NodeUnselected(selectedUiItem);
            }
        }

        StartCoroutine(FindObjectOfType<GameScreen>().ShowOptions());
    }
    #endregion
}
