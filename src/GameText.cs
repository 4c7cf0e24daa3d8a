/*
 * Sets the text and colour of a list of UI Text components by index. Every frame it copies the
 * current camera's rotation onto itself.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class GameText : MonoBehaviour
{
    [SerializeField]
    protected List<Text> _textMeshes;

    private Transform _transform;

    // Use this for initialization
    void Awake()
    {
        _transform = transform;
    }

    public void SetText(string text)
    {
        SetText(0, text);
    }

    public void SetText(int textMeshIndex, string text)
    {
        // An index at or past the end of the list is ignored. A negative index is not checked and
        // reaches the list indexer.
        if (_textMeshes.Count > 0 && textMeshIndex < _textMeshes.Count)
        {
            _textMeshes[textMeshIndex].text = text;
        }
    }

    public void SetColor(Color textColor)
    {
        SetColor(0, textColor);
    }

    public void SetColor(int textMeshIndex, Color textColor)
    {
        if (_textMeshes.Count > 0 && textMeshIndex < _textMeshes.Count)
        {
            _textMeshes[textMeshIndex].color = textColor;
        }
    }

    protected virtual void Update()
    {
        FaceCurrentCamera();
    }

    protected void FaceCurrentCamera()
    {
        // While no current camera is set, the last rotation is kept.
        if (CameraManager.Instance.CurrentCamera != null)
        {
            _transform.rotation = CameraManager.Instance.CurrentCamera.transform.rotation;
        }
    }
}
