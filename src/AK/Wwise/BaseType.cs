/*
 * Exposes Wwise game parameters, states, switches and triggers as serializable fields that forward
 * calls to AkSoundEngine using their Id, and GroupId for states and switches. Each class keeps a
 * typed reference field, and its ObjectReference override reads and writes that field. Every call
 * first checks IsValid(); when that check fails, nothing is sent to the engine. Otherwise the
 * engine's result is passed to Verify.
 */
using System;
using UnityEngine;
using Object = UnityEngine.Object;

namespace AK.Wwise
{
    [Serializable]
    public class RTPC : BaseType
    {
        public WwiseRtpcReference WwiseObjectReference = null;
        /// <summary>
        /// The setter casts with "as", so assigning a reference of a different type stores null
        /// instead of throwing.
        /// </summary>
        public override WwiseObjectReference ObjectReference { get { return WwiseObjectReference; } set { WwiseObjectReference = value as WwiseRtpcReference; } }

        public override WwiseObjectType WwiseObjectType { get { return WwiseObjectType.GameParameter; } }

        public void SetValue(GameObject gameObject, float value)
        {
            if (IsValid())
            {
                var result = AkSoundEngine.SetRTPCValue(Id, value, gameObject);
                Verify(result);
            }
        }

        public float GetValue(GameObject gameObject)
        {
            // This stays 0 when IsValid() fails, so an invalid parameter reads as 0.
            float value = 0.0f;

	        if( IsValid() )
	        {
	            // Unity's bool conversion of a GameObject is false for null or destroyed objects,
	            // so those query the global value. For example, GetGlobalValue passes null and
	            // gets RTPCValue_Global.
	            int valueType = gameObject ?
		            (int)AkQueryRTPCValue.RTPCValue_GameObject :
		            (int)AkQueryRTPCValue.RTPCValue_Global;

	            // The 0 is the playing id argument. valueType is passed by ref, so the engine can
	            // write to it, but that value is discarded afterwards.
	            var result = AkSoundEngine.GetRTPCValue(Id, gameObject, 0, out value, ref valueType);
		        Verify( result );
	        }

	        return value;
        }

        public void SetGlobalValue(float value)
        {
	        if( IsValid() )
	        {
                // This overload takes no game object, so the value is set globally and not for one
                // object.
                var result = AkSoundEngine.SetRTPCValue(Id, value);
		        Verify(result);
	        }
        }

        public float GetGlobalValue()
        {
            return GetValue(null);
        }
    }

    [Serializable]
    public class State : BaseGroupType
    {
        public WwiseStateReference WwiseObjectReference = null;
        public override WwiseObjectReference ObjectReference { get { return WwiseObjectReference; } set { WwiseObjectReference = value as WwiseStateReference; } }
        public override WwiseObjectType WwiseObjectType { get { return WwiseObjectType.State; } }
        public override WwiseObjectType WwiseObjectGroupType { get { return WwiseObjectType.StateGroup; } }

        public void SetValue()
        {
	        if( IsValid() )
	        {
                // A state is set by group and state id alone, with no game object, unlike
                // Switch.SetValue below.
                var result = AkSoundEngine.SetState(GroupId, Id);
		        Verify(result);
	        }
        }

    }

    [Serializable]
    public class Switch : BaseGroupType
    {
        public WwiseSwitchReference WwiseObjectReference = null;
        public override WwiseObjectReference ObjectReference { get { return WwiseObjectReference; } set { WwiseObjectReference = value as WwiseSwitchReference; } }
        public override WwiseObjectType WwiseObjectType { get { return WwiseObjectType.Switch; } }
        public override WwiseObjectType WwiseObjectGroupType { get { return WwiseObjectType.SwitchGroup; } }

        public void SetValue(GameObject gameObject)
        {
	        if( IsValid() )
	        {
                // Switches are set per game object, so the same switch group can hold different
                // values on different objects.
                var result = AkSoundEngine.SetSwitch(GroupId, Id, gameObject);
		        Verify(result);
	        }
        }
    }

    [Serializable]
    public class Trigger : BaseType
    {
        public WwiseTriggerReference WwiseObjectReference = null;
        public override WwiseObjectReference ObjectReference { get { return WwiseObjectReference; } set { WwiseObjectReference = value as WwiseTriggerReference; } }
        public override WwiseObjectType WwiseObjectType { get { return WwiseObjectType.Trigger; } }

        public void Post(GameObject gameObject)
        {
	        if( IsValid() )
	        {
                var result = AkSoundEngine.PostTrigger(Id, gameObject);
		        Verify( result );
	        }
        }
    }
}
