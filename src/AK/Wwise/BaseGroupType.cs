// Stand-in for the Wwise integration's base object types (AK.Wwise.BaseType, BaseGroupType, Event), kept beside WwiseObjectType, which they name.
using System;
using UnityEngine;

namespace AK.Wwise
{
    /// <summary>
    /// A Wwise object picked in the inspector through its reference asset; invalid without one.
    /// </summary>
    [Serializable]
    public abstract class BaseType
    {
        public abstract WwiseObjectReference ObjectReference { get; set; }
        public abstract WwiseObjectType WwiseObjectType { get; }

        public virtual string Name { get { return ObjectReference ? ObjectReference.ObjectName : string.Empty; } }

        public uint Id { get { return ObjectReference ? ObjectReference.Id : AkSoundEngine.AK_INVALID_UNIQUE_ID; } }

        public virtual bool IsValid()
        {
            return Id != AkSoundEngine.AK_INVALID_UNIQUE_ID;
        }

        protected void Verify(AKRESULT result)
        {
            if (result != AKRESULT.AK_Success)
                Debug.LogWarning("Wwise: " + WwiseObjectType + " " + Name + " failed with " + result);
        }
    }

    /// <summary>
    /// A value inside a group (a state of a state group, a switch of a switch group).
    /// </summary>
    [Serializable]
    public abstract class BaseGroupType : BaseType
    {
        public abstract WwiseObjectType WwiseObjectGroupType { get; }

        public WwiseObjectReference GroupWwiseObjectReference
        {
            get
            {
                var reference = ObjectReference as WwiseGroupValueObjectReference;
                return reference ? reference.GroupObjectReference : null;
            }
        }

        public uint GroupId { get { return GroupWwiseObjectReference ? GroupWwiseObjectReference.Id : AkSoundEngine.AK_INVALID_UNIQUE_ID; } }

        public override bool IsValid()
        {
            return base.IsValid() && GroupId != AkSoundEngine.AK_INVALID_UNIQUE_ID;
        }
    }

    [Serializable]
    public class Event : BaseType
    {
        public WwiseEventReference WwiseObjectReference = null;
        public override WwiseObjectReference ObjectReference { get { return WwiseObjectReference; } set { WwiseObjectReference = value as WwiseEventReference; } }
        public override WwiseObjectType WwiseObjectType { get { return WwiseObjectType.Event; } }

        public uint Post(GameObject gameObject)
        {
            if (!IsValid())
                return AkSoundEngine.AK_INVALID_PLAYING_ID;

            return AkSoundEngine.PostEvent(Id, gameObject);
        }
    }
}
