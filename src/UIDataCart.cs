/*
 * Attaches one XGlobal.XVariant value to a UI object through bindData.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIDataCart : MonoBehaviour
{
    public XGlobal.XVariant bindData;
}
