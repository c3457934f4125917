/*
 * Exposes one public method that passes a level-text change to UIManager.Instance().
 */
using UnityEngine;
using UnityEngine.UI;

public class XpBar : MonoBehaviour
{
    public void ChangeLevelText()
    {
        UIManager.Instance().ChangeLevelText();
    }
}
