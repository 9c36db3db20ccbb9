/*
 * Spawns a pool of particle-effect copies at random points inside box-shaped grid areas and, while
 * boarding is active, keeps replaying random pool members at fresh random points with a matching
 * sound event. Start builds the pool from BoardingVFXStruct, cloning each entry VFXquantity times
 * under BoardingPool. PlayBoardingVfx starts the smoke and one looping coroutine; StopBoardingVfx
 * clears isVfxPlaying, which ends that loop, and hides every pool member. GridArea is refilled
 * from VoxelGrid's children by DetectChild, which the editor gizmo drawing calls on every draw.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AirshipBoardingVFX : MonoBehaviour
{
    /// <summary>
    /// One effect type: the particle prefab to clone, the sound event posted when a clone of it
    /// plays, and how many clones go into the pool; key is not read here.
    /// </summary>
    [System.Serializable]
    public struct BoardingVFXcomponents
    {
        public string key;
        public ParticleSystem BoardingVFXcomponent;
        public string AksoundEvent;
        public int VFXquantity;
    }

    public BoardingVFXcomponents[] BoardingVFXStruct;

    [SerializeField]
    private float MaxDelaySec;
    [SerializeField]
    private Transform[] GridArea;
    [SerializeField]
    private Transform BoardingPool;
    [SerializeField]
    private Transform VoxelGrid;
    [SerializeField]
    private bool DebugShowArea;
    [SerializeField]
    Coroutine[] BoardingEvent;
    private List<ParticleSystem> _vfxpool = new List<ParticleSystem>();

    /// <summary>
    /// Shared guard for Play/Stop and the loop condition of the boarding coroutine.
    /// </summary>
    public bool isVfxPlaying;
    [HideInInspector]
    public int currentOnBoardingCount = 0;

    [SerializeField]
    private ParticleSystem BoardingSmoke;

    /// <summary>
    /// Cleared by the coroutine itself on exit, so if PlayBoardingVfx runs again before the old
    /// loop leaves its wait, no second coroutine starts and the old one keeps looping because the
    /// flag is true again.
    /// </summary>
    private Coroutine boardingVfxCr;

    void Start()
    {
        // The pool has to exist before BoardingEvent is sized from its count.
        CrateBoardingVfxPool();

        BoardingEvent = new Coroutine[_vfxpool.Count];
        int i = 0;
        foreach (Coroutine item in BoardingEvent)
        {
            BoardingEvent[i] = null;
            i++;
        }
    }

    public void CrateBoardingVfxPool()
    {
        for (int itemType = 0; itemType < BoardingVFXStruct.Length; itemType++)
        {
            for (int itemAmount = 0; itemAmount < BoardingVFXStruct[itemType].VFXquantity; itemAmount++)
            {
                Vector3 pos;
                VoxelRandomPosition(out pos);

                // Instantiate copies the active state, so deactivating the source first makes
                // every clone start hidden until the loop activates it.
                BoardingVFXStruct[itemType].BoardingVFXcomponent.gameObject.SetActive(false);

                _vfxpool.Add(
                    Instantiate(
                    BoardingVFXStruct[itemType].BoardingVFXcomponent,
                    pos, 
                    Quaternion.Euler(0, Random.Range(-180f, 180f), 0),
                    BoardingPool
                    )
                );
            }
        }
    }

    public void VoxelRandomPosition(out Vector3 newPos)
    {
        // Element 0 is never picked, matching DetectChild's fill where GetComponentsInChildren
        // puts VoxelGrid itself first; with fewer than two entries there is no voxel and this
        // object's own position is used.
        if (GridArea.Length < 2)
        {
            newPos = transform.position;
            return;
        }

        // Integer Random.Range excludes the maximum: with 4 entries this picks 1, 2 or 3.
        int i = Random.Range(1, GridArea.Length);
        Vector3 voxelSize = GridArea[i].localScale;

        // The voxel is treated as a box of size localScale centred on its position and turned by
        // this object's rotation; a scale of (2,4,2) gives offsets of ±1 in x and z and ±2 in y.
        Vector3 randomPositionWithinVoxel = GridArea[i].position + transform.rotation * new Vector3(
            Random.Range(-voxelSize.x / 2, voxelSize.x / 2),
            Random.Range(-voxelSize.y / 2, voxelSize.y / 2),
            Random.Range(-voxelSize.z / 2, voxelSize.z / 2)
        );

        newPos = randomPositionWithinVoxel;
    }

    public void PlayBoardingVfx()
    {
        // Repeat calls while playing do nothing.
        if (isVfxPlaying) return;
        isVfxPlaying = true;

        BoardingSmoke.Play();

        if(boardingVfxCr == null) boardingVfxCr = StartCoroutine(PlayBoardingVfxCoroutine());
    }

    public void StopBoardingVfx()
    {
        if (!isVfxPlaying) return;
        isVfxPlaying = false;

        BoardingSmoke.Stop();

        //Deactive vfx pool
        foreach (var item in _vfxpool)
        {
            // Only hides the clones; the loop ends on its own at its next wake-up because the flag
            // is now false.
            item.gameObject.SetActive(false);
        }
    }

    IEnumerator PlayBoardingVfxCoroutine()
    {
        while (isVfxPlaying)
        {
            //get random vfx from pool
            ParticleSystem _vfx = _vfxpool[Random.Range(0, _vfxpool.Count)];

            //get random spawn point.
            Vector3 _randomPosition;
            VoxelRandomPosition(out _randomPosition);

            if (!_vfx.gameObject.activeSelf) _vfx.gameObject.SetActive(true);

            _vfx.transform.position = _randomPosition;
            _vfx.transform.rotation = Quaternion.Euler(0, Random.Range(-180f, 180f), 0);
            
            //play vfx call start function.
            _vfx.Play();

            //play boarding.
            foreach (var item in BoardingVFXStruct)
            {
                // Clones carry the prefab's name plus a suffix, so Contains links a clone back to
                // its entry; an entry whose name is contained in another's would also post its
                // event.
                if (_vfx.gameObject.name.Contains(item.BoardingVFXcomponent.name))
                {
                    AkSoundEngine.PostEvent(item.AksoundEvent, this.gameObject);
                }
            }

            //delay by random second.
            yield return new WaitForSeconds(Random.Range(0.1f, 0.5f));
        }

        // After the loop ends it waits one more frame before clearing the handle.
        yield return null;
        boardingVfxCr = null;
    }

    public void DetectChild()
    {
        // The result includes VoxelGrid itself at index 0, which VoxelRandomPosition skips.
        GridArea = VoxelGrid.GetComponentsInChildren<Transform>(); 
        foreach (var item in GridArea)
        {
            if(item == null)
            {
                GridArea = VoxelGrid.GetComponentsInChildren<Transform>();
            }
        }
    }

    void OnDrawGizmos()
    {
        // Editor-only visual aid, drawn only when DebugShowArea is ticked.
        if (!DebugShowArea) return;
        if (GridArea == null) return;

        Gizmos.color = new Color(1, 0, 0, 0.5f);
        foreach (var item in GridArea)
        {
            if (item == null)
            {
                GridArea = VoxelGrid.GetComponentsInChildren<Transform>();
            }
            else
            {
                Gizmos.matrix = transform.localToWorldMatrix;
                Gizmos.DrawCube(item.transform.position, item.localScale);
            }
        }
        // Re-reads the children on every draw so edits to the grid show up immediately.
        DetectChild();

        if(_vfxpool != null)
        {
            // A radius-1 sphere marks each pooled clone's current position.
            foreach (var item in _vfxpool)
            {
                Gizmos.DrawSphere(item.transform.position, 1);
            }
        }
    }
}
