/*
 * A Shop_Pop subclass that adds no members, giving factory popups their own type.
 */
using DG.Tweening;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

public class Factory_Pop : Shop_Pop
{
}
