/*
 * Button action that hands the return to the menu to GameEndManager.
 */
using UnityEngine;
using DG.Tweening;

public class BackToMenuButton : MonoBehaviour
{
    public void Activate()
    {
        GameEndManager.Instance.BackToMenu();
    }
}
