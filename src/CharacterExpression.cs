/*
 * Changes a character's face by shifting the _FaceTex texture offset on its renderer's material.
 * The offsets are paired with expressions in the inspector list and indexed into a dictionary in
 * Awake.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CharacterExpression : MonoBehaviour
{
    [Serializable]
    private class ExpressionData
    {
        [SerializeField]
        private Enums.Expressions _expression;
        [SerializeField]
        private Vector2 _textureOffset;

        public Enums.Expressions Key
        {
            get { return _expression; }
        }

        public Vector2 TextureOffset
        {
            get { return _textureOffset; }
        }
    }

    [SerializeField]
    private Renderer _characterRenderer;

    [SerializeField]
    private List<ExpressionData> _expressions;

    [SerializeField]
    private bool _debugGUI;

    /// <summary>
    /// Built in Awake from _expressions. Dictionary.Add throws if the list repeats an expression.
    /// </summary>
    private Dictionary<Enums.Expressions, Vector2> _expressionDictionary;


    public Renderer CharacterRenderer
    {
        get { return _characterRenderer; }
        set { _characterRenderer = value; }
    }

    void Awake()
    {
        _expressionDictionary = new Dictionary<Enums.Expressions, Vector2>();
        foreach (var expression in _expressions)
        {
            _expressionDictionary.Add(expression.Key, expression.TextureOffset);
        }
    }

    /// <summary>
    /// Eye and mouth requests share one face texture, so both set the same offset.
    /// </summary>
    private void AssignEyeExpression(Enums.Expressions expression)
    {
        //don't care about eye or mouth.
        AssignExpression(expression);
    }

    private void AssignMouthExpression(Enums.Expressions expression)
    {
        //don't care about eye or mouth.
        AssignExpression(expression);
    }

    /// <summary>
    /// An expression missing from the dictionary is ignored silently, while a missing renderer is
    /// logged. Renderer.material gives this renderer its own material instance, so other characters
    /// keep their faces.
    /// </summary>
    public void AssignExpression(Enums.Expressions expression)
    {
        if (_characterRenderer != null)
        {
            if (_expressionDictionary.ContainsKey(expression))
            {
                _characterRenderer.material.SetTextureOffset("_FaceTex", _expressionDictionary[expression]);
            }
        }
        else
        {
            Logger.Error("AssignExpression Failed: _characterRenderer is not set.");
        }
    }
}
