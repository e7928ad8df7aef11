/*
 * Keeps child particle effects layered with an NGUI widget. Once the widget has a draw call, each
 * child particle renderer takes the draw call's sorting layer and order, and its material gets the
 * draw call's render queue plus addDepth. The coroutine starts from Awake, OnEnable and
 * SetParticle and stops in OnDisable. When isChangeDepth is set, Update reapplies the queue every
 * frame.
 */
using UnityEngine;
using System.Collections;

public  class NGUIEffect : MonoBehaviour
{
    public int addDepth = 1;
    public bool isChangeDepth ;


    public UIWidget uIWidget ;
     /// <summary>
     /// Collected once in Awake, so particle children added later are not adjusted.
     /// </summary>
     ParticleSystemRenderer [] particleSystemRenderers  ;

    void Awake()
    {
        particleSystemRenderers = GetComponentsInChildren<ParticleSystemRenderer>();

        if (uIWidget != null)
        {
            StartCoroutine(SetRanderQueue());
        }
    }
    
    public  void Update ( )
    {
        if (isChangeDepth && uIWidget != null && uIWidget.drawCall != null)
        {
                for (int i = 0; i < particleSystemRenderers.Length; i++)
                {
                    // Example: a draw call queue of 3000 with addDepth 1 gives 3001, which places
                    // the particles just after the widget.
                    particleSystemRenderers[i].material.renderQueue = uIWidget.drawCall .renderQueue + addDepth;
                }
        }
    }

    void OnEnable()
    {
        if (uIWidget != null)
        {
            StartCoroutine(SetRanderQueue());
        }
    }

    void OnDisable()
    {
        StopAllCoroutines(); 
    }

    public void SetParticle(UIWidget uIWidget )
    {
        this.uIWidget = uIWidget;

        if (gameObject.activeSelf)
        {
            StartCoroutine(SetRanderQueue());
        }
    }
    
    IEnumerator SetRanderQueue()
    {
        // Waits frame by frame until the widget has a draw call to copy from.
        while (uIWidget.drawCall == null)      
        {
            yield return new WaitForEndOfFrame();
        }

        for (int i = 0; i < particleSystemRenderers.Length; i++)
        {
            particleSystemRenderers[i].sortingLayerName = uIWidget.drawCall.sortingLayerName;
            particleSystemRenderers[i].sortingOrder = uIWidget.drawCall.sortingOrder;

            particleSystemRenderers[i].material.renderQueue =  uIWidget.drawCall .renderQueue + addDepth;
        }
    }
}
