/*
 * Extends ScrollRect with a second event that callers can subscribe to, fired after the base
 * end-of-drag handling has run.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class SpecialScrollRect : ScrollRect
{
    public UnityEvent onEndDragAdditional
    {
        get { return _onEndDragAdditional; }
    }
    public UnityEvent _onEndDragAdditional=new UnityEvent();
    public override void OnEndDrag(UnityEngine.EventSystems.PointerEventData eventData)
    {
        base.OnEndDrag(eventData);
        _onEndDragAdditional.Invoke();
    }
}
