using UnityEngine;

[System.Serializable]
public class BoneMap : ScriptableObject {

    public string        BoneLeftPath;
    public Transform     BoneLeft;
    public TSR           BoneLeftBindingPose;
    public FlipAxis      LeftToRightFlipPosition;
    public FlipAxis      LeftToRightFlipRotation;


    public string        BoneRightPath;
    public Transform     BoneRight;
    public TSR           BoneRightBindingPose;
    public FlipAxis      RightToLeftFlipPosition;
    public FlipAxis      RightToLeftFlipRotation;

    public BoneMap() { }
    private BoneMap(string boneLeftPath, TSR boneLeftBindingPose, FlipAxis leftToRightFlipPosition, FlipAxis leftToRightFlipRotation,
                   string boneRightPath, TSR boneRightBindingPose, FlipAxis rightToLeftFlipPosition, FlipAxis rightToLeftFlipRotation) {
        
        BoneLeftPath             = boneLeftPath;
        BoneLeftBindingPose      = boneLeftBindingPose;
        LeftToRightFlipPosition  = leftToRightFlipPosition;
        LeftToRightFlipRotation  = leftToRightFlipRotation;

        BoneRightPath            = boneRightPath;
        BoneRightBindingPose     = boneRightBindingPose;
        RightToLeftFlipPosition  = rightToLeftFlipPosition;
        RightToLeftFlipRotation  = rightToLeftFlipRotation;
    }

    public BoneMap Clone() {
        BoneMap clone = ScriptableObject.CreateInstance<BoneMap>();
        clone.BoneLeftPath = BoneLeftPath;
        clone.BoneLeftBindingPose = BoneLeftBindingPose;
        clone.LeftToRightFlipPosition = LeftToRightFlipPosition;
        clone.LeftToRightFlipRotation = LeftToRightFlipRotation;
        clone.BoneRightPath = BoneRightPath;
        clone.BoneRightBindingPose = BoneRightBindingPose;
        clone.RightToLeftFlipPosition = RightToLeftFlipPosition;
        clone.RightToLeftFlipRotation = RightToLeftFlipRotation;


        return clone;
    }


    public Transform GetLeftBone(Transform animationRoot) {
        if (BoneLeftPath != string.Empty) {
            return animationRoot.Find(BoneLeftPath);
        } else {
            return animationRoot;
        }
    }
    public Transform GetRightBone(Transform animationRoot) {
        if (BoneRightPath != string.Empty) {
            return animationRoot.Find(BoneRightPath);
        } else {
            return animationRoot;
        }
    }

    public Transform GetBone(int index, Transform animationRoot) {
        if (index == 0) {
            return GetLeftBone(animationRoot);
        }
        else if (index == 1) {
            return GetRightBone(animationRoot);
        }
        throw new System.IndexOutOfRangeException();
    }
    public string GetBonePath(int index) {
        if (index == 0) {
            return BoneLeftPath;
        }
        else if (index == 1) {
            return BoneRightPath;
        }
        throw new System.IndexOutOfRangeException();
    }
    public TSR GetBindingPose(int index) {
        if (index == 0) {
            return BoneLeftBindingPose;
        }
        else if (index == 1) {
            return BoneRightBindingPose;
        }
        throw new System.IndexOutOfRangeException();
    }

    public void SetBonePath(int index, string bonePath) {
        if (index == 0) {
            BoneLeftPath = bonePath; 
        }
        else if (index == 1) {
            BoneRightPath = bonePath; 
        }
        else {
            throw new System.IndexOutOfRangeException();
        }
    }
    public void SetBindingPose(int index, TSR boneBindingPose) {
        if (index == 0) {
            BoneLeftBindingPose = boneBindingPose;
        }
        else if (index == 1) {
            BoneRightBindingPose = boneBindingPose;
        }
        else {
            throw new System.IndexOutOfRangeException();
        }
    }
}
