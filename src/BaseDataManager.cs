/*
 * Component that loads its serialized Databox database when it wakes.
 */
using Databox;
using UnityEngine;

public class BaseDataManager : MonoBehaviour
{
    [SerializeField] protected DataboxObject database;

    protected virtual void Awake()
    {
        database.LoadDatabase();
    }
}
