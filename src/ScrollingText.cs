/*
 * Scrolls a string sideways by drawing a copy of this element's Text through an extra camera whose
 * pixel rectangle comes from ColliderToScreenSpaceRectangle. Start builds the text copy and the
 * camera, then starts the ScrollText coroutine. Each frame the coroutine moves the text across the
 * camera's viewport, and it fires FinishedScrollingEvent each time the text passes the reset
 * distance, then repeats or stops according to Repeat. OnEnable restarts the coroutine and turns
 * the camera on; OnDisable turns the camera off.
 */
using UnityEngine.UI;
using System;
using System.Collections;
using UnityEngine;

public class ScrollingText : UIElement 
{
    private const float COLLIDER_TO_CHARACTER_SIZE = 6.5f;
    private const float SCROLLING_TEXT_Y_POSITION = 100f;
    private const string TEXT_MESH_NAME = "ScrollingTextMesh";
    private const string SCROLLING_CAMERA_NAME = "ScrollingCamera";

    //---Serialized Private Variables---//
    [SerializeField]
    private bool _repeat = false;
    [SerializeField]
    private float _scrollSpeed = 0.004f; // default scroll speed
    [SerializeField]
    private bool _rightToLeft = true;

    //---Private Variables---//
    private static int _scrollingCameraIndex;
    private float _width;
    private Text _text;
    private Text _createdText;
    private string _displayingText;
    private Camera _scrollingCamera;
    private System.Action _finishedScrolling;

    //---Public Properties---//
    public event Action FinishedScrollingEvent
    {
        add {
            _finishedScrolling += value;
        }
        remove {
            _finishedScrolling -= value;
        }
    }
    public bool Repeat
    {
        get
        {
            return _repeat;
        }
        set
        {
            _repeat = value;
        }
    }

    //---PRIVATE METHODS---//
    //---Life Cycle Methods---//
    protected override void Start() 
    {
        base.Start();
        _text = gameObject.GetComponent<Text>();
        if(_text != null)
        {
            CreateObjects();
        }
        StartScrollingText("Hello user, this is where news and other useful " +
            "information is displayed. Be sure to check this often!");
    }

    //---Creation helper methods---//
    /// <summary>
    /// Creates the GameObjects and Text
    /// </summary>
    private void CreateObjects()
    {
        _createdText = new GameObject(TEXT_MESH_NAME).AddComponent<Text>();
        if (_createdText != null)
        {
            _createdText.fontSize = _text.fontSize;
            _createdText.lineSpacing = _text.lineSpacing;
            _createdText.alignment = _text.alignment;
            _createdText.font = _text.font;

            if (!_rightToLeft)
            {
                _createdText.alignment = TextAnchor.UpperRight;
            }

            MeshRenderer renderer = _createdText.gameObject.AddComponent<MeshRenderer>();
            renderer.material = _text.GetComponent<Renderer>().material;
        }

         _scrollingCamera = new GameObject(SCROLLING_CAMERA_NAME).AddComponent<Camera>();
        if (_scrollingCamera != null)
        {
            _scrollingCameraIndex++;
            // Copies the main camera, or the first camera if none is tagged main. It then draws
            // one depth step above it and clears only depth, so the scene underneath stays
            // visible.
            _scrollingCamera.CopyFrom(Camera.main ?? Camera.allCameras[0]);
            _scrollingCamera.depth += 1;
            _scrollingCamera.clearFlags = CameraClearFlags.Depth;
            _scrollingCamera.pixelRect = ColliderToScreenSpaceRectangle();
            _scrollingCamera.transform.position = new Vector3(0, SCROLLING_TEXT_Y_POSITION * _scrollingCameraIndex, 0);
            // Scales the font by the rounded inverse of the viewport height fraction, so a camera
            // covering a quarter of the screen height multiplies the size by 4.
            _createdText.fontSize *= Mathf.RoundToInt(1 / _scrollingCamera.rect.height);
        }
    }

    //---PUBLIC METHODS---//
    public void StartScrollingText(string text)
    {
        _displayingText = text;
        // Stopping the coroutine by name first means only one scroll runs when this is called
        // again.
        StopCoroutine("ScrollText");
        StartCoroutine("ScrollText");
    }

    //---COROUTINES---//
    private IEnumerator ScrollText()
    {
        // Right-to-left starts at the viewport's right edge (x = 1) and moves down; left-to-right
        // starts at 0 and moves up. At the default 0.004 per frame, crossing the full viewport
        // width takes 250 frames.
        float xPercent = _rightToLeft
            ? 1
            : 0;
        _createdText.text = _displayingText;
        // The reset distance is the element's width plus the world x of the camera's left viewport
        // edge. For right-to-left, both the distance and the speed are negated.
        float resetAmount = ElementTransform.rect.width;
        resetAmount += Mathf.Abs(_scrollingCamera.ViewportToWorldPoint(new Vector3(0, 0, 1)).x);
        float scrollSpeed = _scrollSpeed;
        if (_rightToLeft)
        {
            scrollSpeed *= -1;
            resetAmount *= -1;
        }
        while (true)
        {
            _createdText.transform.position = _scrollingCamera.ViewportToWorldPoint(new Vector3(xPercent, 1, 1));
            yield return null;
            xPercent += scrollSpeed;
            // Compares the absolute world x with the absolute reset distance. Once it is exceeded,
            // the listeners run, then the text either jumps back to its starting edge or the loop
            // ends.
            if(Mathf.Abs(_createdText.transform.position.x) > Mathf.Abs(resetAmount))
            {
                if(_finishedScrolling != null)
                {
                    _finishedScrolling();
                }
                if(_repeat)
                {
                    xPercent = _rightToLeft
                        ? 1
                        : 0;
                }
                else
                {
                    break;
                }
            }
        }
    }

    #region Life Cycle Methods
    //---PRIVATE METHODS---//
    private void OnEnable() 
    {
        if (_scrollingCamera != null && _createdText != null)
        {
            // Restarts ScrollText from its starting edge. The null checks skip this on the first
            // enable, which comes before Start has created the objects.
            StartCoroutine("ScrollText");
            _scrollingCamera.enabled = true;
        }
    }
    private void OnDisable() 
    {
        if (_scrollingCamera != null & _createdText != null)
        {
            _scrollingCamera.enabled = false;
        }
    }
    #endregion
}
