// Stand-in for Unity's Animator, Camera and ParticleSystem, and UnityEngine.Rendering: they hold what the scripts set.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum HumanBodyBones { Head = 10 }
    public enum AvatarIKGoal { LeftHand = 2, RightHand = 3 }
    public struct AnimatorClipInfo { public AnimationClip clip; }
    public class AnimationClip { public float length; }

    /// <summary>No controller runs here: parameters keep what was set, and triggers stay set.</summary>
    public class Animator : Behaviour
    {
        readonly HashSet<string> triggers = new HashSet<string>();
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();

        public void SetTrigger(string name) => triggers.Add(name);
        /// <summary>Stand-in only (Unity has no getter for triggers): true once SetTrigger(name) was called.</summary>
        public bool IsTriggerSet(string name) => triggers.Contains(name);
        public void SetFloat(string name, float value) => floats[name] = value;
        public float GetFloat(string name) => floats.TryGetValue(name, out var value) ? value : 0f;
        /// <summary>Stand-in only: the clip that the controller's current state would play; none when unset.</summary>
        public AnimationClip CurrentClip;
        public AnimatorClipInfo[] GetCurrentAnimatorClipInfo(int layerIndex) =>
            CurrentClip == null ? new AnimatorClipInfo[0] : new[] { new AnimatorClipInfo { clip = CurrentClip } };

        /// <summary>The rig's bone: the child transform named as the bone (e.g. "Head"), or null.</summary>
        public Transform GetBoneTransform(HumanBodyBones humanBoneId) =>
            Engine.Subtree(transform).Skip(1).FirstOrDefault(t => t.name == humanBoneId.ToString());

        // IK is accepted; there is no skeleton to bend.
        public void SetLookAtWeight(float weight, float bodyWeight, float headWeight, float eyesWeight, float clampWeight) { }
        public void SetLookAtPosition(Vector3 lookAtPosition) { }
        public void SetIKPositionWeight(AvatarIKGoal goal, float value) { }
        public void SetIKPosition(AvatarIKGoal goal, Vector3 goalPosition) { }
    }

    public class Camera : Behaviour
    {
        const float nearClipPlane = 0.3f;
        public float fieldOfView { get; set; } = 60f;

        /// <summary>Perspective projection: (0,0) is the bottom left, (1,1) the top right; the ray starts on the near plane.</summary>
        public Ray ViewportPointToRay(Vector3 position)
        {
            float tan = Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad), aspect = (float)Screen.width / Screen.height;
            var direction = transform.rotation * new Vector3((position.x * 2f - 1f) * tan * aspect, (position.y * 2f - 1f) * tan, 1f);
            return new Ray(transform.position + direction * nearClipPlane, direction);
        }
    }

    public class ParticleSystem : Component { }
}

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode { Off, On }
}
