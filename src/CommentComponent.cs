/*
 * Holds a multi-line text note that can be edited in the Unity inspector.
 */
using UnityEngine;

public class CommentComponent : MonoBehaviour
{
    [SerializeField, Multiline]
    public string comment;
}
