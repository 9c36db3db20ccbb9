/*
 * Follows a torpedo on the canvas at a world-space offset. It destroys its own game object once
 * the torpedo transform is gone, lifetime seconds have passed, or the torpedo's collider is
 * disabled. Init must run first, because it caches the RectTransform and collider that Update
 * uses.
 */
using UnityEngine;

public partial class TorpedoIndicator : MonoBehaviour
{
    [SerializeField]
    float lifetime;
    [SerializeField]
    Vector3 offset;

    bool isInit;
    Transform torpedoTransform;
    Collider torpedoCollider;

    RectTransform rt;
    RectTransform parentCanvasRt;
    float aliveTime = 0;

    public void Init(Transform in_torpedoTransform, RectTransform in_parentCanvasRt)
    {
        this.rt = GetComponent<RectTransform>();
        this.torpedoTransform = in_torpedoTransform;
        this.parentCanvasRt = in_parentCanvasRt;
        this.torpedoCollider = torpedoTransform.GetComponent<Collider>();

        this.isInit = true;
    }

    void Update()
    {
        if (this.isInit == false)
        {
            return;
        }

        // Unity's null check also catches a destroyed transform.
        if(this.torpedoTransform == null)
        {
            Destroy(this.gameObject);
            return;
        }

        var targetPosition = BaseFloatingText.WorldToCanvasPosition(this.parentCanvasRt, CameraManager.Inst.MainCamera, this.torpedoTransform.position + this.offset);
        this.rt.anchoredPosition = targetPosition;

        // This uses scaled deltaTime, so the lifetime countdown stops while the time scale is
        // zero.
        this.aliveTime += Time.deltaTime;
        if(this.aliveTime > this.lifetime)
        {
            Destroy(this.gameObject);
            return;
        }

        if(this.torpedoCollider.enabled == false)
        {
            Destroy(this.gameObject);
        }
    }
}
