using System.Collections.Generic;
using System;
using System.Text;
using UnityEngine;

public class AnimMirrorData : MonoBehaviour {
    [SerializeField]
    public BoneTable BoneTable;
    public string DataDirectory;

    [SerializeField]
    [HideInInspector]
    List<string> OriginalAnimationNames = new List<string>();
    [SerializeField]
    [HideInInspector]
    List<string> MirroredAnimationNames = new List<string>();
    [HideInInspector]
    [SerializeField]
    List<AnimationClip> MirroredAnimations = new List<AnimationClip>();

    [HideInInspector]
    public GameObject BindingPoseObject;
    [HideInInspector]
    [SerializeField]
    TSR[] BindingPoses;

    [HideInInspector]
    public Transform[] ActiveBones;
    [HideInInspector]
    public Animation ActiveAnimation;
    [HideInInspector]
    public bool IsLoaded = false;

    
    AnimMirrorData() { }

    void Clear() {
        if (BoneTable != null)
        {
            BoneTable.Clear();
        }
        BindingPoseObject = null;
        BindingPoses = null;
        ActiveAnimation = null;
        ActiveBones = null;
        IsLoaded = false;
    }

    public void Load(GameObject bindingPosePrefab) {
        Clear();
        if ( bindingPosePrefab == null ) {
            return;
        }
        BindingPoseObject = bindingPosePrefab;

        //Find the active bone data
        ActiveAnimation = FindAnimation( gameObject );
        ActiveBones = GetUniqueBones(ActiveAnimation.transform);

        //Find the binding pose data
        Transform bindingPoseAnimRoot = FindAnimation(BindingPoseObject).transform;
        Transform[] bindingPoseBones = GetUniqueBones(bindingPoseAnimRoot);

        //Make sure the bone structures match, if they don't throw an error
        if ( ActiveBones.Length != bindingPoseBones.Length ) {
            throw new System.Exception("Active object and binding pose object have different structure.");
        }

        //Generate Binding Poses
        BindingPoses = new TSR[bindingPoseBones.Length];
        for ( int b = 0; b < bindingPoseBones.Length; ++b ) {
            BindingPoses[b] = ScriptableObject.CreateInstance<TSR>();
            BindingPoses[b].Position = bindingPoseBones[b].localPosition;
            BindingPoses[b].Scale    = bindingPoseBones[b].localScale;
            BindingPoses[b].Rotation = bindingPoseBones[b].localRotation;
        }

        // We are now loaded
        IsLoaded = true;
    }

    public void Refresh() {
        //Find the active bone data
        ActiveAnimation = FindAnimation( gameObject );
        ActiveBones = GetUniqueBones(ActiveAnimation.transform);
    }

    /*
     * Find the corresponding animation component...gameObject can be an animation
     * or an object with an animation component under it...this function handles both cases
     */
    Animation FindAnimation( GameObject gameObject ) {
        Animation[] animationComponents = gameObject.GetComponents<Animation>();
        if ( animationComponents.Length > 1 ) {
            throw new Exception("Objects with multiple animations are currently not supported. If needed, support can be added");
        }
        else if ( animationComponents.Length == 1 ) {
            return animationComponents[0];
        }

        animationComponents = gameObject.GetComponentsInChildren<Animation>( true );
        if ( animationComponents.Length > 1 ) {
            throw new Exception("Objects with multiple animations are currently not supported. If needed, support can be added");
        }
        else if ( animationComponents.Length == 1 ) {
            return animationComponents[0];
        }
        return null;
    }

    /*
     * Mirror Animation Clip management
     **/

    public void RegisterMirroredAnimationClip(string originalClipName, string mirroredClipName, AnimationClip mirroredClip) {
        int index = OriginalAnimationNames.IndexOf(originalClipName);
        if ( index == -1 ) {
            OriginalAnimationNames.Add(originalClipName);
            MirroredAnimationNames.Add(mirroredClipName);
            MirroredAnimations.Add(mirroredClip);
        }
        else { // Otherwise we simply update the data
            MirroredAnimationNames[index] = mirroredClipName;
            MirroredAnimations[index] = mirroredClip;
        }
    }
    public void UnregisterMirroredAnimationClip(string originalClipName) {
        int index = OriginalAnimationNames.IndexOf(originalClipName);
        if ( index != -1 ) {
            OriginalAnimationNames.RemoveAt(index);
            MirroredAnimationNames.RemoveAt(index);
            MirroredAnimations.RemoveAt(index);
        }
    }
    public AnimationClip GetMirroredClip(string originalClipName) {
        int index = OriginalAnimationNames.IndexOf(originalClipName);
        if ( index != -1 ) {
            return MirroredAnimations[index];
        }
        return null;
    }

    public string[] GetOriginalAnimationClipNames() {
        List<string> animationNames = new List<string>();
        foreach ( AnimationState animState in ActiveAnimation ) {
            if ( animState != null && animState.clip != null && !MirroredAnimationNames.Contains(animState.clip.name) ) {
                animationNames.Add(animState.clip.name);
            }
        }
        return animationNames.ToArray();
    }

    /*
     * Mirrored Animation interface functions
     */
    public bool HasMirroredAnimation(string originalClipName) {
        return OriginalAnimationNames.Contains(originalClipName);
    }
    public string GetMirroredAnimationName(string originalClipName) {
        int index = OriginalAnimationNames.IndexOf(originalClipName);
        if ( index != -1 ) {
            return MirroredAnimationNames[index];
        }
        return null;
    }



    /*
     * Binding Pose interface functions
     */
    public TSR[] GetBindingPoses() {
        return this.BindingPoses;
    }
    public void SetBindingPoses( TSR[] bindingPoses ) {
        this.BindingPoses = bindingPoses;
    }

    /*
     * Bone Table interface functions
     */
    public BoneTable GetBoneTable() {
        return this.BoneTable;
    }
    public void SetBoneTable(BoneTable boneTable) {
        this.BoneTable = boneTable;
    }
    public void GenerateBoneTable(string clipName, List<string> animatedTransformPaths) {
        //Find the binding pose data
        Transform bindingPoseAnimRoot = FindAnimation(BindingPoseObject).transform;
        Transform[] bindingPoseBones = GetUniqueBones(bindingPoseAnimRoot);

        // Generate the bone table
        BonePair[] pairs = BoneTableGenerator.GenerateBoneTable(bindingPoseBones, bindingPoseAnimRoot, BoneTable.MirrorAxis);

        int correctAssignments = 0;
        BoneTable.Clear();
        for ( int p = 0; p < pairs.Length; ++p ) {
            // If we couldn't find a mirrored bone, skip this bone
            if ( pairs[p].LeftBoneIndex == -1 || pairs[p].RightBoneIndex == -1 ) {
                continue;
            }

            
            string leftBonePath  = GetBonePath(ActiveBones[pairs[p].LeftBoneIndex], ActiveAnimation.transform);
            string rightBonePath = GetBonePath(ActiveBones[pairs[p].RightBoneIndex], ActiveAnimation.transform);


            if (!animatedTransformPaths.Contains(leftBonePath) || !animatedTransformPaths.Contains(rightBonePath))
            {
                continue;
            }

            //Add a new Empty bonemap entry
            BoneTable.AddNewEmptyBoneMapEntry();

            //Set Left Bone
            BoneTable[correctAssignments].BoneLeftPath = leftBonePath;
            BoneTable[correctAssignments].BoneLeftBindingPose = BindingPoses[pairs[p].LeftBoneIndex];

            //Set Right Bone
            BoneTable[correctAssignments].BoneRightPath = rightBonePath;
            BoneTable[correctAssignments].BoneRightBindingPose = BindingPoses[pairs[p].RightBoneIndex];

            correctAssignments++;
        }
    }
    
    public void AddNewEmptyBoneMapEntry() {
        BoneTable.AddNewEmptyBoneMapEntry();
    }
    public void RemoveBoneMapEntry(int index) {
        BoneTable.RemoveBoneMapEntry(index);
    }
    public void ClearBoneTable() {
        BoneTable.Clear();
    }
    
    public void SetBoneMapLeftBone(string clipName, int mapIndex, int boneIndex) {
        BoneTable[mapIndex].BoneLeftPath = GetBonePath(ActiveBones[boneIndex], ActiveAnimation.transform);
        BoneTable[mapIndex].BoneLeftBindingPose = BindingPoses[boneIndex];
    }
    public void SetBoneMapRightBone(string clipName, int mapIndex, int boneIndex) {
        BoneTable[mapIndex].BoneRightPath = GetBonePath(ActiveBones[boneIndex], ActiveAnimation.transform);
        BoneTable[mapIndex].BoneRightBindingPose = BindingPoses[boneIndex];
    }
    public void SetBoneMapLeftToRightRotationBoneAxis(int mapIndex, FlipAxis axis) {
        BoneTable[mapIndex].LeftToRightFlipRotation = axis;
    }
    public void SetBoneMapRightToLeftRotationBoneAxis(int mapIndex, FlipAxis axis) {
        BoneTable[mapIndex].RightToLeftFlipRotation = axis;
    }
    public void SetBoneMapLeftToRightPositionBoneAxis(int mapIndex, FlipAxis axis) {
        BoneTable[mapIndex].LeftToRightFlipPosition = axis;
    }
    public void SetBoneMapRightToLeftPositionBoneAxis(int mapIndex, FlipAxis axis) {
        BoneTable[mapIndex].RightToLeftFlipPosition = axis;
    }

    public static string GetBonePath( Transform bone, Transform boneRoot ) {
        StringBuilder path = new StringBuilder();
        while ( bone != boneRoot ) {
            path.Insert(0, bone.name+"/");
            if ( bone.parent == null ) {
                throw new System.Exception("Provided bone is not a child of the provided root. Path: "+path.ToString());
            }
            bone = bone.parent;
        }
        if ( path.Length > 0 ) {
            path.Remove(path.Length-1, 1); // Remove last '/' character
        }
        return path.ToString();
    }
    public static Transform[] GetUniqueBones(Transform root) {
        // Generate a unique list of bones using a DFS
        List<Transform> boneList = new List<Transform>();
        Stack<Transform>  transformationStack = new Stack<Transform>();
        transformationStack.Push(root);
        boneList.Add(root);

        while ( transformationStack.Count != 0 ) {
            Transform t = transformationStack.Pop();
            int childCount = t.GetChildCount();
            for ( int i = 0; i < childCount; ++i ) {
                Transform child = t.GetChild(i);
                boneList.Add(child);
                transformationStack.Push(child);
            }
        }
        return boneList.ToArray();
    }




    public bool IsPartOfBoneHierarcy( Transform transform ) {
        // The transform the current root bone is the parent of or equal to...
        // return true
        while ( transform != null ) {
            if ( transform == ActiveAnimation.transform ) {
                return true;
            }            
            transform = transform.parent;
        }
        return false;
    }


    public bool IsRealBone( Transform transform ) {
        for ( int i = 0; i < this.ActiveBones.Length; ++i ) {
            if ( transform == this.ActiveBones[i] ) {
                return true;
            }
        }
        return false;
    }
}
