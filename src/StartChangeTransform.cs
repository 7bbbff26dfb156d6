/*
 * Moves a UI element to a fixed anchored position while the screen orientation equals orient. In
 * any other orientation it restores the position it had at Start. While enabled, it follows
 * ScreenOrientationsController's orientation-change event.
 */
using UnityEngine;

public class StartChangeTransform :MonoBehaviour
{
    public Vector2 position;
    public ScreenOrient orient;

    private RectTransform _rectTransform;
    private Vector2       _startPosition;
    private bool          _isStarted;

    void OnEnable()
    {
        ScreenOrientationsController.OnChangeOrientation += RefreshTransform;

        // On the first enable Start has not run yet, so Start applies the orientation. Later
        // enables catch up on changes missed while disabled.
        if (_isStarted)
        {
            RefreshTransform(ScreenOrientationsController.curScreenOrientation);
        }
    }
    void OnDisable()
    {
        ScreenOrientationsController.OnChangeOrientation -= RefreshTransform;
    }
    void Start()
    {
        _rectTransform = transform as RectTransform;
        _startPosition = _rectTransform.anchoredPosition;

        RefreshTransform(ScreenOrientationsController.curScreenOrientation);
        _isStarted = true;
    }
    void RefreshTransform(ScreenOrient curScreenOrientation)
    {
       // Ignores orientation events that arrive before Start has cached the RectTransform.
       if(_rectTransform == null)
            return;
       if (curScreenOrientation == orient)
       {
           _rectTransform.anchoredPosition = position;
       }
       else
       {
           _rectTransform.anchoredPosition = _startPosition;
       }
    }
}
