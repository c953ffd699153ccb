/*
 * Runs GUI animations described in an XML file. Transition, a MonoBehaviour, turns each
 * TransitionNode element into a TransitionNode and then calls Init on every node, which captures
 * starting values from the GameObject and links goto and resetLoop tags to nodes in the same list.
 * Each frame Transition advances its own timer and updates every node whose startTime is
 * non-negative and has been reached. A node eases position, rotation, scale, color or a displayed
 * number toward its target, reparents the object, or just waits. When a node completes,
 * GotoTargetNode restarts the linked nodes at the current time, which chains and loops sequences.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;
using System.Globalization;

/// <summary>
/// A link from one node to another by tag, added by a goto or resetLoop element; node is filled in
/// by TransitionNode.Init.
/// </summary>
public class TargetNode
{
    public string tag;
    public TransitionNode node;
    public bool resetLoop;
    /// <summary>
    /// Remaining repetitions of a counted goto; GotoTargetNode decrements it and skips the link
    /// once it reaches 0 while loopCount is positive.
    /// </summary>
    public int loop;
    /// <summary>
    /// The goto element's loop attribute; 0 when the attribute is absent, which means the link is
    /// followed on every completion and never counted.
    /// </summary>
    public int loopCount;
}

/// <summary>
/// One step of an animation, parsed from XML, run by Transition.Update and chained to other steps
/// through targetNodes.
/// </summary>
public class TransitionNode
{
    public string tag;
    public List<TargetNode> targetNodes;
    public TRANS_TYPE type;
    /// <summary>
    /// End value; COLOR uses all four components as RGBA, NUMBER uses only x.
    /// </summary>
    public Vector4 target;
    /// <summary>
    /// When non-zero, Init replaces target with _start + offset for POSITION, ROTATION, SCALE and
    /// COLOR.
    /// </summary>
    public Vector4 offset;
    /// <summary>
    /// Seconds on the owning Transition's timer; -1 (set by Stop) keeps Transition.Update from
    /// running the node and GotoTargetNode from following links.
    /// </summary>
    public float startTime;
    public float duration;
    /// <summary>
    /// Multiplies only x and y of offset or target by Main.APP_SCALE, and only for POSITION and
    /// SCALE.
    /// </summary>
    public bool appScale;
    public bool active;
    public string textFormat;

    /// <summary>
    /// Set once the end step has run; with active it decides finished and keeps the end step from
    /// repeating until Reset clears it.
    /// </summary>
    private bool _everActive;
    
    /// <summary>
    /// Per-axis easing for position, rotation and scale; Z easing is used only by rotation.
    /// </summary>
    public MathUtils.EaseEquation EaseSRTX = MathUtils.EaseInOutQuad;
    public MathUtils.EaseEquation EaseSRTY = MathUtils.EaseInOutQuad;
    public MathUtils.EaseEquation EaseSRTZ = MathUtils.EaseInOutQuad;

    public bool debug = false;

    /// <summary>
    /// Value captured at Init and again on every Reset, so a restarted node eases from wherever the
    /// object currently is.
    /// </summary>
    private Vector4 _start;
    /// <summary>
    /// For COLOR only the first component found on the object is stored and driven.
    /// </summary>
    private tk2dBaseSprite _sprite;
    private tk2dAnimatedSprite _animSprite;
    private tk2dTextMesh _textSprite;
    /// <summary>
    /// When set, destroying the node removes this object instead of the animated one.
    /// </summary>
    private Transform _owner;
    /// <summary>
    /// Parent for PARENT nodes; null detaches the object to the scene root.
    /// </summary>
    private Transform _targetParent;
    private bool _destroy;

    private string _XMLFile;

    /// <summary>
    /// Applies one child element. A type element must come before target, because target is parsed
    /// differently for PARENT nodes.
    /// </summary>
    public void ParseXmlNode(XmlNode xmlNode, string XMLFile)
    {
        switch (xmlNode.Name)
        {
            case "type":
                // Case-insensitive; an unknown name makes Enum.Parse throw.
                type = (TRANS_TYPE)Enum.Parse(typeof(TRANS_TYPE), xmlNode.InnerText, true);
                break;
            case "target":
                if (type != TRANS_TYPE.PARENT)
                {
                    target = MathUtils.ParseVector4(xmlNode.InnerText);
                }
                else
                {
                    if (xmlNode.InnerText == "null")
                    {
                        _targetParent = null;
                    }
                    else
                    {
                        // Looks the parent up by object name at parse time, so it must already
                        // exist in the scene then.
                        GameObject parentObject = GameObject.Find(xmlNode.InnerText);
                        _targetParent = parentObject != null ? parentObject.transform : null;
                        if (_targetParent == null)
                        {
                            Utils.LogError("Target parent not found:" + xmlNode.InnerText + ": " + XMLFile);
                        }
                    }
                }
                break;
            case "offset":
                offset = MathUtils.ParseVector4(xmlNode.InnerText);
                break;
            case "startTime":
                // Invariant culture, so "0.5" parses the same in every locale.
                startTime = float.Parse(xmlNode.InnerText, CultureInfo.InvariantCulture);
                break;
            case "duration":
                duration = float.Parse(xmlNode.InnerText, CultureInfo.InvariantCulture);
                break;
            case "appScale":
                appScale = bool.Parse(xmlNode.InnerText);
                break;
            // Links are kept in document order, which matters because a counted goto stops
            // GotoTargetNode from processing later links.
            case "goto":
            case "resetLoop":
                if (targetNodes == null)
                {
                    targetNodes = new List<TargetNode>();
                }
                TargetNode targetNode = new TargetNode();
                targetNode.tag = xmlNode.InnerText;
                if (xmlNode.Name == "goto")
                {
                    XmlNode loopAttribute = xmlNode.Attributes.GetNamedItem("loop");
                    if (loopAttribute != null)
                    {
                        // For example loop="3" sets both fields to 3: three restarts before the
                        // link is skipped.
                        targetNode.loop = targetNode.loopCount = int.Parse(loopAttribute.Value);
                    }
                }
                else
                {
                    targetNode.resetLoop = true;
                }
                targetNodes.Add(targetNode);
                break;
            case "textFormat":
                textFormat = xmlNode.InnerText;
                break;
            case "debug":
                debug = bool.Parse(xmlNode.InnerText);
                break;
            case "destroy":
                _destroy = bool.Parse(xmlNode.InnerText);
                break;
            case "EaseSRTX":
                EaseSRTX = MathUtils.GetEaseEquationByName(xmlNode.InnerText, XMLFile);
                break;
            case "EaseSRTY":
                EaseSRTY = MathUtils.GetEaseEquationByName(xmlNode.InnerText, XMLFile);
                break;
            case "EaseSRTZ":
                EaseSRTZ = MathUtils.GetEaseEquationByName(xmlNode.InnerText, XMLFile);
                break;
            // XML comments are child nodes too, so they are skipped without an error.
            case "#comment":
                break;
            default:
                Utils.LogError("Unsupported transition param:" + xmlNode.Name + ": " + XMLFile);
                break;
        }
    }

    /// <summary>
    /// Must run after every node of the Transition has been parsed, so that links to later nodes
    /// can resolve. PARENT and NONE nodes capture no start value.
    /// </summary>
    public void Init(GameObject obj, Transform owner, List<TransitionNode> nodes, string XMLFile)
    {
        _everActive = false;
        _owner = owner;
        _XMLFile = XMLFile;

        switch (type)
        {
            case TRANS_TYPE.POSITION:
                InitPosition(obj);
                break;
            case TRANS_TYPE.ROTATION:
                InitRotation(obj);
                break;
            case TRANS_TYPE.SCALE:
                InitScale(obj);
                break;
            case TRANS_TYPE.COLOR:
                InitColor(obj);
                break;
            case TRANS_TYPE.NUMBER:
                InitNumber(obj);
                break;
        }

        // Each link takes the first node with a matching tag; a link left unresolved is logged
        // when GotoTargetNode reaches it.
        if (targetNodes != null && nodes != null)
        {
            foreach (TargetNode targetNode in targetNodes)
            {
                foreach (TransitionNode node in nodes)
                {
                    if (targetNode.tag == node.tag)
                    {
                        targetNode.node = node;
                        break;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Copies only timing, type, offset and appScale; target, easing, links and tag stay as they
    /// are. Elements that follow the clone element override these values.
    /// </summary>
    public void Clone(TransitionNode source)
    {
        type = source.type;
        offset = source.offset;
        startTime = source.startTime;
        duration = source.duration;
        appScale = source.appScale;
    }

    public bool finished
    {
        // True only after the node has completed and has not been restarted.
        get { return !active && _everActive; }
    }

    private void InitPosition(GameObject obj)
    {
        _start = obj.transform.localPosition;
        _InitAppScaleParams();
    }

    private void InitRotation(GameObject obj)
    {
        _start = obj.transform.eulerAngles;
        if (offset != Vector4.zero)
        {
            // Rotation offsets are never scaled by appScale.
            target = _start + offset;
        }
    }

    private void InitScale(GameObject obj)
    {
        _start = obj.transform.localScale;
        _InitAppScaleParams();
    }

    /// <summary>
    /// Three cases. A non-zero offset is scaled and added to start: with start (10,20) and offset
    /// (5,0) under appScale with APP_SCALE 2, target becomes (20,20). A non-zero target is scaled
    /// in place. With both at zero the target is the start, so the node holds still.
    /// </summary>
    private void _InitAppScaleParams()
    {
        if (offset != Vector4.zero)
        {
            if (appScale)
            {
                offset.x *= Main.APP_SCALE;
                offset.y *= Main.APP_SCALE;
            }
            target = _start + offset;
        }
        else if (target != Vector4.zero)
        {
            if (appScale)
            {
                target.x *= Main.APP_SCALE;
                target.y *= Main.APP_SCALE;
            }
        }
        else
        {
            target = _start;
        }
    }

    private void InitColor(GameObject obj)
    {
        _sprite = obj.GetComponent<tk2dBaseSprite>();
        if (_sprite != null)
        {
            // Color converts to Vector4 as (r,g,b,a), so Lerp can later work on it component by
            // component.
            _start = _sprite.color;
        }
        else
        {
            _animSprite = obj.GetComponent<tk2dAnimatedSprite>();
            if (_animSprite != null)
            {
                _start = _animSprite.color;
            }
            else
            {
                _textSprite = obj.GetComponent<tk2dTextMesh>();
                if (_textSprite != null)
                {
                    _start = _textSprite.color;
                }
                else
                {
                    Utils.LogError("COLOR node:" + tag + " has no valid sprite: " + _XMLFile);
                }
            }
        }
        if (offset != Vector4.zero)
        {
            target = _start + offset;
        }
    }

    private void InitNumber(GameObject obj)
    {
        _textSprite = obj.GetComponent<tk2dTextMesh>();
        if (_textSprite == null)
        {
            Utils.LogError("NUMBER node:" + tag + " has no valid sprite: " + _XMLFile);
            return;
        }
        // NumberStyles.Any with Localization.ci accepts group separators, so text written with
        // "N0" parses back; non-numeric text makes int.Parse throw.
        int start = int.Parse(_textSprite.text, NumberStyles.Any, Localization.ci);
        _start = new Vector4(start, 0f);
    }

    /// <summary>
    /// Restarts the node at newStartTime from the object's current state; target is not recomputed,
    /// so a target built from an offset keeps the value Init gave it.
    /// </summary>
    public void Reset(GameObject obj, float newStartTime)
    {
        switch (type)
        {
            case TRANS_TYPE.POSITION:
                _start = obj.transform.localPosition;
                break;
            case TRANS_TYPE.ROTATION:
                _start = obj.transform.localRotation.eulerAngles;
                break;
            case TRANS_TYPE.SCALE:
                _start = obj.transform.localScale;
                break;
            case TRANS_TYPE.COLOR:
                // Falls back to white when no color component was found at Init.
                _start = _sprite != null ? _sprite.color : _animSprite != null ? _animSprite.color : _textSprite != null ? _textSprite.color : Color.white;
                break;
            case TRANS_TYPE.NUMBER:
                _start.x = _textSprite != null ? float.Parse(_textSprite.text, NumberStyles.Any, Localization.ci) : 0f;
                break;
        }
        startTime = newStartTime;
        _everActive = false;
        if (debug)
        {
            Utils.LogError("reset node:" + tag + " startTime:" + startTime.ToString(".00") + ": " + _XMLFile);
        }
    }

    /// <summary>
    /// Restores every counted link of this node to its full count so the links fire again.
    /// </summary>
    public void ResetLoop()
    {
        if (targetNodes != null)
        {
            foreach (TargetNode targetNode in targetNodes)
            {
                targetNode.loop = targetNode.loopCount;
                if (debug)
                {
                    Utils.LogError("reset looped node:" + tag + " loop:" + targetNode.loop + ": " + _XMLFile);
                }
            }
        }
    }

    public void Stop()
    {
        startTime = -1f;
    }

    /// <summary>
    /// Returns whether the node should stay in the Transition's list; a type with no case returns
    /// false and is removed.
    /// </summary>
    public bool Update(GameObject obj, float timer)
    {
        switch (type)
        {
            case TRANS_TYPE.POSITION:
                return this.UpdatePosition(obj, timer);
            case TRANS_TYPE.ROTATION:
                return this.UpdateRotation(obj, timer);
            case TRANS_TYPE.SCALE:
                return this.UpdateScale(obj, timer);
            case TRANS_TYPE.COLOR:
                return this.UpdateColor(obj, timer);
            case TRANS_TYPE.NUMBER:
                return this.UpdateNumber(obj, timer);
            case TRANS_TYPE.PARENT:
                return this.UpdateParent(obj, timer);
            case TRANS_TYPE.NONE:
                return UpdateEmpty(obj, timer);
        }
        return false;
    }

    private bool UpdatePosition(GameObject obj, float timer)
    {
        // Elapsed time over duration, e.g. startTime 1, duration 2, timer 2 gives t 0.5; a zero
        // duration gives 1 and jumps straight to the end.
        float t = duration > 0 ? (timer - startTime) / duration : 1.0f;
        if (t < 1.0f)
        {
            // Z is not eased; it takes target.z at once.
            obj.transform.localPosition = new Vector3(EaseSRTX(_start.x, target.x, t), EaseSRTY(_start.y, target.y, t), target.z);
            if (debug)
            {
                Utils.LogWarning("- update node:" + tag + " position:" + obj.transform.localPosition + " t:" + t.ToString("0.00") + ": " + _XMLFile);
            }
            active = true;
            return true;
        }
        else if (active || !_everActive)
        {
            obj.transform.localPosition = target;
            GotoTargetNode(obj, timer);
        }
        // Untagged nodes are dropped after they complete; tagged ones stay so goto or ActivateNode
        // can restart them.
        return _shouldWeKeepThisNode;
    }

    private bool UpdateRotation(GameObject obj, float timer)
    {
        float t = duration > 0 ? (timer - startTime) / duration : 1.0f;
        if (t < 1.0f)
        {
            obj.transform.eulerAngles = new Vector3(EaseSRTX(_start.x, target.x, t), EaseSRTY(_start.y, target.y, t), EaseSRTZ(_start.z, target.z, t));
            if (debug)
            {
                Utils.LogWarning("- update node:" + tag + " rotation:" + obj.transform.eulerAngles + " t:" + t.ToString("0.00") + ": " + _XMLFile);
            }
            active = true;
            return true;
        }
        else if (active || !_everActive)
        {
            // Rotation is written in world space here, while Reset reads the local rotation.
            obj.transform.eulerAngles = target;
            GotoTargetNode(obj, timer);
        }
        return _shouldWeKeepThisNode;
    }

    private bool UpdateScale(GameObject obj, float timer)
    {
        float t = duration > 0 ? (timer - startTime) / duration : 1.0f;
        if (t < 1.0f)
        {
            obj.transform.localScale = new Vector3(EaseSRTX(_start.x, target.x, t), EaseSRTY(_start.y, target.y, t), target.z);
            if (debug)
            {
                Utils.LogWarning("- update node:" + tag + " scale:" + obj.transform.localScale + " t:" + t.ToString("0.00") + ": " + _XMLFile);
            }
            active = true;
            return true;
        }
        else if (active || !_everActive)
        {
            obj.transform.localScale = target;
            GotoTargetNode(obj, timer);
        }
        return _shouldWeKeepThisNode;
    }

    private bool UpdateColor(GameObject obj, float timer)
    {
        float t = duration > 0 ? (timer - startTime) / duration : 1.0f;
        if (t < 1.0f)
        {
            // Linear interpolation; the easing fields are not used for color, and Lerp clamps t to
            // [0,1].
            Vector4 color = Vector4.Lerp(_start, target, t);
            if (_sprite != null)
            {
                _sprite.color = color;
            }
            else if (_animSprite != null)
            {
                _animSprite.color = color;
            }
            else if (_textSprite != null)
            {
                _textSprite.color = color;
                // The text mesh rebuilds only on Commit, so the color change would otherwise not
                // show.
                _textSprite.Commit();
            }
            if(debug)
            {
                Utils.LogWarning("- update node:" + tag + " color:"+ color+" t:" + t.ToString("0.00") + ": " + _XMLFile);
            }
            active = true;
            return true;
        }
        else if (active || !_everActive)
        {
            if (_sprite != null)
            {
                _sprite.color = target;
            }
            else if (_animSprite != null)
            {
                _animSprite.color = target;
            }
            else if (_textSprite != null)
            {
                _textSprite.color = target;
                _textSprite.Commit();
            }
            GotoTargetNode(obj, timer);
        }
        return _shouldWeKeepThisNode;
    }

    private bool UpdateNumber(GameObject obj, float timer)
    {
        float t = duration > 0 ? (timer - startTime) / duration : 1.0f;
        if (t < 1.0f)
        {
            // Truncates toward zero, e.g. from 0 to 100 at t 0.255 gives 25.
            int number = (int)Mathf.Lerp(_start.x, target.x, t);
            // Rewrites and commits the text only when the shown value changes, not on every frame.
            if (_textSprite != null && int.Parse(_textSprite.text, NumberStyles.Any, Localization.ci) != number)
            {
                _textSprite.text = number.ToString("N0", Localization.ci);
                _textSprite.Commit();
            }
            active = true;
            return true;
        }
        else if (active || !_everActive)
        {
            if (_textSprite != null)
            {
                _textSprite.text = target.x.ToString("N0", Localization.ci);
                _textSprite.Commit();
            }
            GotoTargetNode(obj, timer);
        }
        return _shouldWeKeepThisNode;
    }

    private bool UpdateParent(GameObject obj, float timer)
    {
        // No easing: the node waits until its start time, then reparents once.
        if (startTime < 0f || timer < startTime)
        {
            active = true;
            return true;
        }
        else if (active || !_everActive)
        {
            // Assigning Transform.parent keeps the object's world position.
            obj.transform.parent = _targetParent;
            GotoTargetNode(obj, timer);
        }
        return _shouldWeKeepThisNode;
    }

    /// <summary>
    /// A pure delay: it waits for duration, then fires its links.
    /// </summary>
    private bool UpdateEmpty(GameObject obj, float timer)
    {
        float t = duration > 0 ? (timer - startTime) / duration : 1.0f;
        if (t < 1.0f)
        {
            active = true;
            return true;
        }
        else if (active || !_everActive)
        {
            GotoTargetNode(obj, timer);
        }
        return _shouldWeKeepThisNode;
    }

    private bool isNodeTagged
    {
        // Tag is empty when the XML element had no tag attribute.
        get { return tag != string.Empty; }
    }

    private bool _shouldWeKeepThisNode
    {
        get { return active || isNodeTagged; }
    }

    /// <summary>
    /// Ends the node and follows its links in order. For example, with goto A loop="2" followed by
    /// goto B, the first two completions restart A and bring its count from 2 to 1 to 0; the third
    /// skips A and restarts B.
    /// </summary>
    private void GotoTargetNode(GameObject obj, float timer)
    {
        if (_destroy)
        {
            // Returns before clearing active, so the node remains active until the destroy takes
            // effect.
            GameObject.Destroy((_owner != null) ? _owner.gameObject : obj);
            return;
        }
        active = false;
        _everActive = true;
        // A stopped node (startTime -1) completes without starting anything else.
        if (targetNodes != null && startTime > -1f)
        {
            foreach (TargetNode targetNode in targetNodes)
            {
                if (targetNode.loopCount > 0 && targetNode.loop == 0)
                {
                    
                }
                else
                {
                    if (targetNode.node == null)
                    {
                        Utils.LogError("target node invalid:" + targetNode.tag + ": " + _XMLFile);
                        continue;
                    }
                    if (targetNode.resetLoop)
                    {
                        if (targetNode.node.debug)
                        {
                            Utils.LogError("reset node:" + targetNode.node.tag + ": " + _XMLFile);
                        }
                        targetNode.node.ResetLoop();
                    }
                    else
                    {
                        if (targetNode.node.debug)
                        {
                            Utils.LogError("goto node:" + targetNode.node.tag + ": " + _XMLFile);
                        }
                        // Restarts the target at the current timer, so a node can loop by linking
                        // to its own tag.
                        targetNode.node.Reset(obj, timer);
                        if (targetNode.loopCount > 0)
                        {
                            if (targetNode.node.debug)
                            {
                                Utils.LogError("loop node:" + targetNode.node.tag + " count:" + targetNode.loop + ": " + _XMLFile);
                            }
                            --targetNode.loop;
                            // While a counted link still has repetitions left, the links after it
                            // are not processed.
                            break;
                        }
                    }
                }
            }
        }
    }
}

/// <summary>
/// Loads the nodes from XMLFile, keeps the shared timer and runs, adds, restarts and removes nodes
/// by tag.
/// </summary>
public class Transition : MonoBehaviour
{
    public string XMLFile;

    public Transform owner;

    private XmlElement xmlElement;
    /// <summary>
    /// Seconds accumulated since Init or Reset; it is the clock that node startTime values refer
    /// to.
    /// </summary>
    private float timer = 0f;

    List<TransitionNode> nodes;
    /// <summary>
    /// Nodes to remove after the update pass, because removing from nodes while iterating it would
    /// throw.
    /// </summary>
    List<TransitionNode> destroyNodes;

    bool _initialized = false;
    bool _active;

    private void Start()
    {
        Init();
    }
    
    /// <summary>
    /// Safe to call more than once; Start calls it, and callers may call it earlier to use the
    /// nodes before the first frame.
    /// </summary>
    public void Init()
    {
        if (_initialized)
        {
            return;
        }
        timer = 0f;
        if (XMLFile != string.Empty)
        {
            xmlElement = XML.LoadAppBundleXmlElement(XMLFile);
            if (xmlElement != null)
            {
                XmlNodeList nodeList = xmlElement.GetElementsByTagName("TransitionNode");
                if (nodeList.Count > 0)
                {
                    XmlNode tag;
                    foreach (XmlNode node in nodeList)
                    {
                        tag = node.Attributes.GetNamedItem("tag");
                        // Elements without a tag attribute get an empty tag, which makes them
                        // removable once they complete.
                        ParseXmlTransitionNode(node.ChildNodes, (tag != null) ? tag.Value : string.Empty);
                    }
                }
            }
        }
        // All nodes are parsed before any is initialised, so links resolve in both directions.
        if (nodes != null)
        {
            foreach (TransitionNode node in nodes)
            {
                node.Init(gameObject, owner, nodes, XMLFile);
            }
            foreach (TransitionNode node in nodes)
            {
                // Zero-duration nodes are applied at time 0, so they set the initial state before
                // the first frame regardless of startTime.
                if (node.duration == 0)
                {
                    node.Update(gameObject, timer);
                }
            }
        }
        _active = true;
        _initialized = true;
    }

    /// <summary>
    /// A clone element copies from the first already-parsed node with that tag; with no match it
    /// does nothing.
    /// </summary>
    private void ParseXmlTransitionNode(XmlNodeList nodeList, string tag)
    {
        TransitionNode node = AddNode(tag);
        foreach (XmlNode xmlNode in nodeList)
        {
            if (xmlNode.Name != "clone")
            {
                node.ParseXmlNode(xmlNode, XMLFile);
            }
            else
            {
                foreach (TransitionNode srcNode in nodes)
                {
                    if (srcNode.tag == xmlNode.InnerText)
                    {
                        node.Clone(srcNode);
                        break;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Creates nodes and destroyNodes together, so destroyNodes exists whenever nodes does.
    /// </summary>
    public TransitionNode AddNode(string tag)
    {
        TransitionNode node = new TransitionNode();
        node.tag = tag;
        if (nodes == null)
        {
            nodes = new List<TransitionNode>();
            destroyNodes = new List<TransitionNode>();
        }
        nodes.Add(node);

        return node;
    }

    /// <summary>
    /// A node added after initialisation needs this to capture its start and link its targets;
    /// before initialisation Init handles it.
    /// </summary>
    public void CommitNode(TransitionNode node)
    {
        if (!_initialized)
        {
            return;
        }
        node.Init(gameObject, owner, nodes, XMLFile);
    }

    /// <summary>
    /// Restarts only the first node with this tag, from the object's current state and at the
    /// current timer.
    /// </summary>
    public void ActivateNode(string tag)
    {
        if (nodes != null)
        {
            foreach (TransitionNode node in nodes)
            {
                if (node.tag == tag)
                {
                    node.Reset(gameObject, timer);
                    break;
                }
            }
        }
    }

    public void DeactivateNode(string tag)
    {
        if (nodes != null)
        {
            foreach (TransitionNode node in nodes)
            {
                if (node.tag == tag)
                {
                    node.Stop();
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Stops every node and rewinds the clock; nothing runs again until a node is restarted.
    /// </summary>
    public void Reset()
    {
        if (nodes != null)
        {
            foreach (TransitionNode node in nodes)
            {
                node.Stop();
            }
            timer = 0f;
        }
    }

    public void DeactivateAllNodes()
    {
        if (nodes != null)
        {
            foreach (TransitionNode node in nodes)
            {
                node.Stop();
            }
        }
    }

    /// <summary>
    /// Reports the first node with this tag; false when no node matches.
    /// </summary>
    public bool IsNodeActive(string tag)
    {
        if (nodes != null)
        {
            foreach (TransitionNode node in nodes)
            {
                if (node.tag == tag)
                {
                    return node.active;
                }
            }
        }
        return false;
    }

    public TransitionNode GetNode(string tag)
    {
        if (nodes != null)
        {
            foreach (TransitionNode node in nodes)
            {
                if (node.tag == tag)
                {
                    return node;
                }
            }
        }
        
        return null;
    }

    public bool SetNodeTarget(string tag, Vector3 pos)
    {
        TransitionNode node = GetNode(tag);
        if (node != null)
        {
            // The Vector3 widens with w = 0; running nodes read target every frame, so the change
            // takes effect at once.
            node.target = pos;
            return true;
        }
        return false;
    }

    private void Update()
    {
        if (nodes != null && nodes.Count > 0)
        {
            timer += Time.deltaTime;
            // Recomputed each frame only from nodes that ran, so a Transition whose nodes are all
            // waiting for later start times reads as inactive.
            _active = false;
            foreach (TransitionNode node in nodes)
            {
                if (node.startTime >= 0f && timer >= node.startTime)
                {
                    if(!node.Update(gameObject, timer))
                    {
                        if(node.debug)
                        {
                            Utils.LogError("remove node:"+node.tag+": "+XMLFile);
                        }
                        destroyNodes.Add(node);
                    }

                    _active |= node != null && !node.finished;
                }
            }
            // Removal happens after the pass so the foreach over nodes is not invalidated.
            while (destroyNodes.Count > 0)
            {
                nodes.Remove(destroyNodes[0]);
                destroyNodes.RemoveAt(0);
            }
        }
    }

    public bool isActive
    {
        get { return _active; }
        set { _active = value; }
    }

    /// <summary>
    /// Each pass adds 10 seconds plus the frame's deltaTime; a node starting at 0 with duration 25
    /// completes on the third pass. It stops once no node that ran this pass remains unfinished.
    /// </summary>
    public void JumpToFinish()
    {
        while (isActive && nodes != null && nodes.Count > 0)
        {
            timer += 10.0f;
            Update();
        }
    }

    /// <summary>
    /// Empties the list so Update skips all work; nodes already queued in destroyNodes stay there.
    /// </summary>
    public void ClearAllNode()
    {
        if (nodes != null)
        {
            nodes.Clear();
        }
    }
}
