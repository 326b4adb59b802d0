using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class BoneTable : ScriptableObject {
    [SerializeField]
    public System.Collections.Generic.List<BoneMap> BoneMappingTable = new System.Collections.Generic.List<BoneMap>();

    public FlipAxis MirrorAxis;


    public BoneTable() { }
    private BoneTable(System.Collections.Generic.List<BoneMap> boneMappingTable, FlipAxis mirrorAxis ) {
        this.BoneMappingTable = boneMappingTable;
        this.MirrorAxis = mirrorAxis;
    }

    public BoneMap this[int index] {
        get { return BoneMappingTable[index]; }
        set { BoneMappingTable[index] = value; }
    }

    public void SetBoneTransforms(Transform boneIn) {
        //Update each boneMap value
        foreach (BoneMap boneMap in BoneMappingTable) {
            boneMap.BoneLeft = boneIn.Find(boneMap.BoneLeftPath);
            if (boneMap.BoneLeft == null) {
                Util.DebugLogError("Didn't find BoneLeft " + boneMap.BoneLeftPath);
            }

            boneMap.BoneRight = boneIn.Find(boneMap.BoneRightPath);
            if (boneMap.BoneRight == null) {
                Util.DebugLogError("Didn't find BoneRight " + boneMap.BoneRightPath);
            }
        }
    }

    public BoneTable Clone() {
        List<BoneMap> list = new List<BoneMap>();
        for ( int i = 0; i < BoneMappingTable.Count; ++i ) {
            list.Add( this.BoneMappingTable[i].Clone() );
        }
        BoneTable newBoneTable = ScriptableObject.CreateInstance<BoneTable>();
        newBoneTable.BoneMappingTable = list;
        newBoneTable.MirrorAxis       = this.MirrorAxis;

        return newBoneTable;
    }


    public void AddNewEmptyBoneMapEntry() {
        BoneMap newBone = ScriptableObject.CreateInstance<BoneMap>();
        newBone.LeftToRightFlipRotation = this.MirrorAxis;
        newBone.RightToLeftFlipRotation = this.MirrorAxis;
        newBone.LeftToRightFlipPosition = this.MirrorAxis;
        newBone.RightToLeftFlipPosition = this.MirrorAxis;
        BoneMappingTable.Add(newBone);
    }
    public void RemoveBoneMapEntry( int index ) {
        BoneMappingTable.RemoveAt(index);
    }
    public void Clear() {
        BoneMappingTable.Clear();
    }

    public int GetNumElements() {
        return BoneMappingTable.Count;
    }
    public BoneMap[] GetAllElements() {
        return BoneMappingTable.ToArray();
    }
}
