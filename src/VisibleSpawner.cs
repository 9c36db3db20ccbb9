/*
 * Base for spawners that place pooled objects relative to the main camera's view. Screen points
 * are turned into rays and intersected with a horizontal plane at a random height from minMaxY. At
 * start, objects appear inside the screen. SpawnObjectOnScreenAndRotateTowardCenter places one
 * just past a screen edge and turns it toward the point under the screen centre. An object counts
 * as out of range once CameraManager reports its position outside the camera view.
 */
using UnityEngine;

public abstract class VisibleSpawner<T> : BaseSpawner<T> where T : MonoBehaviour
{
    /// <summary>
    /// Pixels beyond the screen edge where border spawns are placed, so they begin just out of
    /// sight.
    /// </summary>
    float threshold = 50.0f;

    /// <summary>
    /// One reusable plane; each helper resets its height before raycasting.
    /// </summary>
    Plane dumbPlane;

    protected override void SpawnObjectsAtStart()
    {
        int count = Random.Range(minMaxStartSpawn.x, minMaxStartSpawn.y);
        for (int i = 0; i < count; i++)
        {
            SpawnObjectInsideScreen();
        }
    }

    protected override bool IsOutOfRange(T spawnedObject)
    {
        Vector3 objectPosition = GetSpawnedObjectTransform(spawnedObject).position;
        return !CameraManager.Inst.IsWorldPointInsideCameraView(objectPosition);
    }

    // 스크린 안에 무언가를 생성합니다.
    protected T SpawnObjectInsideScreen()
    {
        Vector3 randomPosition = GetRandomPositionInsideScreen();
        Vector3 randomEulerAngles = GetRandomEulerAngles();

        T spawninObject = SpawnObject(randomPosition, randomEulerAngles);
        return spawninObject;
    }
    // 스크린 위에 생성 후 화면 중앙을 향해서 회전하도록 합니다.
    protected T SpawnObjectOnScreenAndRotateTowardCenter()
    {
        Vector3 randomPosition = GetRandomPositionOnBorder();
        // Vector3.zero is GetRandomPositionOnBorder's miss value, so a ray that never reaches the
        // plane spawns nothing and returns null.
        if (randomPosition == Vector3.zero) return null;

        Quaternion randomRotation = GetRandomRotationTowardCenter(randomPosition);

        T spawninObject = SpawnObject(randomPosition, randomRotation);
        return spawninObject;
    }

    Vector3 GetRandomPositionOnBorder()
    {
        // The first coin picks a vertical or horizontal edge and the second picks which one,
        // giving each of the four edges equal odds.
        bool isWidth = Random.Range(0, 2) == 0;
        bool isMax = Random.Range(0, 2) == 0;

        Vector3 randomScreenPoint;
        if (isWidth)
        {
            // Example: on a 1920×1080 screen with isMax true this picks x = 1970 and y anywhere
            // from −50 to 1130.
            randomScreenPoint = new Vector3(isMax ? Screen.width + threshold : -threshold, Random.Range(-threshold, Screen.height + threshold));
        }
        else
        {
            randomScreenPoint = new Vector3(Random.Range(-threshold, Screen.width + threshold), isMax ? Screen.height + threshold : - threshold);
        }

        Ray ray = CameraManager.Inst.MainCamera.ScreenPointToRay(randomScreenPoint);

        float y = Random.Range(minMaxY.x, minMaxY.y);
        dumbPlane.SetNormalAndPosition(Vector3.up, Vector3.up * y);
        // The plane raycast fails when the ray points away from or runs parallel to the plane,
        // e.g. a screen point above the horizon with the plane below the camera.
        if (dumbPlane.Raycast(ray, out float distanceToPlane))
        {
            return ray.GetPoint(distanceToPlane);
        }
        return Vector3.zero;
    }
    Vector3 GetRandomPositionInsideScreen()
    {
        // Random.Range with ints excludes the max, so points span pixels 0 to width − 1 and 0 to
        // height − 1.
        Vector3 randomScreenPoint = new Vector3(Random.Range(0, Screen.width), Random.Range(0, Screen.height));
        Ray ray = CameraManager.Inst.MainCamera.ScreenPointToRay(randomScreenPoint);

        float y = Random.Range(minMaxY.x, minMaxY.y);        
        dumbPlane.SetNormalAndPosition(Vector3.up, Vector3.up * y);
        if (dumbPlane.Raycast(ray, out float distanceToPlane))
        {
            return ray.GetPoint(distanceToPlane);
        }
        return Vector3.zero;
    }
    Quaternion GetRandomRotationTowardCenter(Vector3 position)
    {
        // Integer division happens before the float conversion, so an odd width of 1921 gives 960.
        float width = Screen.width / 2;
        float height = Screen.height / 2;

        Ray ray = CameraManager.Inst.MainCamera.ScreenPointToRay(new Vector3(width, height));

        // The centre ray is intersected at the spawn point's own height, which keeps the look
        // direction horizontal.
        dumbPlane.SetNormalAndPosition(Vector3.up, Vector3.up * position.y);
        if (dumbPlane.Raycast(ray, out float distanceToPlane))
        {
            // Adds a random yaw of −45° to 44° (integer Range excludes 45) so objects do not all
            // aim at the exact centre.
            return Quaternion.LookRotation(ray.GetPoint(distanceToPlane) - position) * Quaternion.Euler(0.0f, Random.Range(-45, 45), 0.0f);
        }
        return Quaternion.identity;
    }
}
