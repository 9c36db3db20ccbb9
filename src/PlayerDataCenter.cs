/*
 * Publishes the player data center through the static Inst when it wakes.
 */
using Databox;
using UnityEngine;
public class PlayerDataCenter : DataCenterDatabox
{
    public static PlayerDataCenter Inst;

    private void Awake()
    {
        Inst = this;
    }
}
