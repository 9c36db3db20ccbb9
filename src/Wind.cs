/*
 * Pushes every pooled cloud with a shared horizontal wind force. Each physics step, the current
 * force eases toward a target and is written into each Cloud in the named pools. A coroutine
 * re-rolls the target after a random stay duration. It picks a magnitude from minMaxMagnitude and
 * uses the set direction, or a random one when direction is zero.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public partial class Wind : MonoBehaviour
{
    public Vector3 direction;
    Vector3 windForce;
    Vector3 targetWindForce;
    public string[] cloudPoolNames;
    [MinMax(0.0f, 500.0f)]
    public Vector2 minMaxMagnitude;
    [MinMax(0.01f, 20.0f)]
    public Vector2 minMaxStayDuration;
    [MinMax(0.01f, 10.0f)]
    public Vector2 minMaxChangeDuration;

    ObjectPool[] cloudPools;

    float changeSpeed;

    private void Start()
    {
        GetCloudPools();
        UpdateWindForce();

        StartCoroutine(DelayUpdateWindForce());
    }
    
    private void FixedUpdate()
    {
        // Lerping by a fraction of fixedDeltaTime × changeSpeed closes the gap exponentially, so
        // the force approaches the target rather than landing on it after exactly the change
        // duration.
        windForce = Vector3.Lerp(windForce, targetWindForce, Time.fixedDeltaTime * changeSpeed);
        AddForce();
    }

    void GetCloudPools()
    {
        cloudPools = new ObjectPool[cloudPoolNames.Length];
        for (int i = 0; i < cloudPoolNames.Length; i++)
        {
            string cloudPoolName = cloudPoolNames[i];
            // Pools are looked up by name once at Start; List.Find returns null when no pool has
            // that name.
            cloudPools[i] = ObjectPoolManager.instance.objectPools.Find(x => x.name == cloudPoolName);
        }
    }

    IEnumerator DelayUpdateWindForce()
    {
        while (true)
        {
            float duration = Random.Range(minMaxStayDuration.x, minMaxStayDuration.y);
            yield return new WaitForSeconds(duration);

            UpdateWindForce();
        }
    }
    void UpdateWindForce()
    {
        float magnitude = Random.Range(minMaxMagnitude.x, minMaxMagnitude.y);
        targetWindForce = (direction == Vector3.zero) ? Random.onUnitSphere : direction.normalized;
        targetWindForce = targetWindForce * magnitude;
        // y is zeroed after scaling, so a random direction with an upward part yields less than
        // magnitude, e.g. a 45° upward vector of magnitude 100 leaves about 70.7 horizontally.
        targetWindForce.y = 0.0f;

        // Inverse of a duration in seconds, e.g. 2 s gives 0.5.
        changeSpeed = 1.0f / Random.Range(minMaxChangeDuration.x, minMaxChangeDuration.y);
    }

    void AddForce()
    {
        for (int i = 0; i < cloudPools.Length; i++)
        {
            var clouds = cloudPools[i].gameObjects;
            for (int j = 0; j < clouds.Count; j++)
            {
                // Overwrites the cloud's force rather than adding to it, so the wind replaces any
                // earlier value each step.
                clouds[j].GetComponent<Cloud>().force = windForce;
            }
        }
    }
}
