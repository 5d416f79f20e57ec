/*
 * Base menu whose virtual show and close toggle the GameObject's active state; Can_Show allows
 * showing unless overridden.
 */
using UnityEngine;

/// <summary>
/// 菜单用 Manager 基类
/// </summary>
public class Menu_Manager : MonoBehaviour
{
    public virtual bool Can_Show()
    {
        return true;
    }
    public virtual void Do_Show()
    {
        gameObject.SetActive(true);
    }
    public virtual void Do_Close()
    {
        gameObject.SetActive(false);
    }
}
