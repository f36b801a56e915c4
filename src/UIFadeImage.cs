/*
 * Fades the alpha of the attached UI graphic from start to end each time the component is enabled.
 * It then disables itself, so the next enable plays the fade again.
 */
using UnityEngine;
using System.Collections;
public class UIFadeImage : MonoBehaviour
{
    public float start;
    public float end = 1f;
    public float speed = 10f;

    Coroutine co;
    float curValue;

    UnityEngine.UI.MaskableGraphic graph;

    void Awake()
    {
        graph = this.GetComponent<UnityEngine.UI.MaskableGraphic>();
    }

    void OnEnable()
    {
        Play();
    }

    public void Play()
    {
        // Stopping a running fade first keeps two coroutines from writing alpha at the same time.
        if(null != co) StopCoroutine(co);
        co = StartCoroutine(CoPlay());
    }

    IEnumerator CoPlay()
    {
        curValue = start;
        while (!XUtils.Tools.FloatEqual(curValue, end))
        {
            curValue = iTween.FloatUpdate(curValue, end, speed);
            var graphColor = graph.color;
            graphColor.a = curValue;
            graph.color = graphColor;

            yield return new WaitForFixedUpdate();
        }
        // The loop exits once FloatEqual reports the value near end, so alpha is snapped exactly
        // to end here.
        curValue = end;
        var c = graph.color;
        c.a = curValue;
        graph.color = c;
        this.enabled = false;
        this.co = null;
    }
}
