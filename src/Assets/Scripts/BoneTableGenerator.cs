using System;
using System.Collections.Generic;
using UnityEngine;

public static class BoneTableGenerator {
    static string[] PatternsA = new string[] { "Left",  "L" };
    static string[] PatternsB = new string[] { "Right", "R" };

    public static BonePair[] GenerateBoneTable(Transform[] bindingPoseBones, Transform bindingPoseBoneRoot, FlipAxis mirrorAxis) {
       List<BonePair> bonePairs = new List<BonePair>();

       //First match all bones using mirror algorithms.
       Dictionary<Transform, Transform> bonePairLookup = new Dictionary<Transform,Transform>();

       //Use a DFS to find bone matches
       Stack<Transform> bones = new Stack<Transform>();
       bones.Push(bindingPoseBoneRoot);
       while (bones.Count != 0) {
           Transform bone = bones.Pop();
           Transform parentBone = bone.parent;

           //Ensure we have not already checked this bone
           if (bonePairLookup.ContainsKey(bone)) {
               continue;
           }

           //If there is no parent, it is the root bone.
           if (parentBone != null) {
               //By checking the parent bone, we save the effort of checking children
               //that we'll end up checking anyway. We should get to all bones anyway.
               bool isConnectedToParent = false;
               if (bonePairLookup.ContainsKey(parentBone)) {
                   Transform parentBonePair = bonePairLookup[parentBone];

                   //Get the parent bone's children
                   Transform[] parentBonePairChildren = new Transform[parentBonePair.childCount];
                   for (int i = 0; i < parentBonePair.childCount; ++i) {
                       parentBonePairChildren[i] = parentBonePair.GetChild(i);
                   }

                   Transform closestBone = FindBestNameMatchBone(bone, parentBonePairChildren, 2);
                   if (closestBone != null && !bonePairLookup.ContainsKey(closestBone)) {
                       bonePairLookup.Add(bone, closestBone);
                       bonePairLookup.Add(closestBone, bone);
                       int boneIndex = Array.IndexOf(bindingPoseBones, bone);
                       int closestBoneIndex = Array.IndexOf(bindingPoseBones, closestBone);

                       bonePairs.Add(new BonePair(boneIndex, closestBoneIndex));
                       isConnectedToParent = true;
                   }
               }
               else {
                   //Get the parent bone's children
                   Transform[] boneChildren = new Transform[parentBone.childCount];
                   for (int i = 0; i < parentBone.childCount; ++i) {
                       boneChildren[i] = parentBone.GetChild(i);
                   }

                   Transform closestBone = FindBestNameMatchBone(bone, boneChildren, 2);
                   if (closestBone != null && !bonePairLookup.ContainsKey(closestBone)) {
                       bonePairLookup.Add(bone, closestBone);
                       bonePairLookup.Add(closestBone, bone);
                       int boneIndex = Array.IndexOf(bindingPoseBones, bone);
                       int closestBoneIndex = Array.IndexOf(bindingPoseBones, closestBone);

                       bonePairs.Add(new BonePair(boneIndex, closestBoneIndex));
                       isConnectedToParent = true;
                   }
               }

               // If the bone hasn't found a pair, complete the pair w/itself
               if (!isConnectedToParent) {
                   int boneIndex = Array.IndexOf(bindingPoseBones, bone);
                   bonePairs.Add(new BonePair(boneIndex, boneIndex));
               }
           }
           else {
               int boneIndex = Array.IndexOf(bindingPoseBones, bone);
               bonePairs.Add(new BonePair(boneIndex, boneIndex));
           }
           for (int i = 0; i < bone.childCount; ++i) {
               Transform child = bone.GetChild(i);
               bones.Push(child);
           }
       }

       return bonePairs.ToArray();
    }


    private static Transform FindNearestBone(Transform bone, Vector3 boneLocation, Transform[] boneArray, Vector3[] boneArrayLocations, float maxDistance) {
        //Find the nearest bone
        float closestBoneLocation = float.MaxValue;
        int closestBoneLocationIndex = -1;
        for (int i = 0; i < boneArray.Length; ++i) {
            if (bone == boneArray[i]) {
                //Skip same bone
                continue;
            }

            float bonePairDist = (boneLocation - boneArrayLocations[i]).magnitude;
            if (bonePairDist < maxDistance && bonePairDist < closestBoneLocation) {
                closestBoneLocation = bonePairDist;
                closestBoneLocationIndex = i;
            }
        }

        // Make sure we found a match
        if (closestBoneLocationIndex != -1) {
            return boneArray[closestBoneLocationIndex];
        }
        return null;
    }

    private static Transform FindBestNameMatchBone(Transform bone, Transform[] boneArray, int maxDifference) {
        string specialSwitch = string.Empty;

        //Find and correct the SkaterIkFoot Left and Right 
        if  (bone.name == "SkaterIkFootRight")
        {
            specialSwitch = "SkaterIKFootLeft";
        }
        if (bone.name == "SkaterIKFootLeft")
        {
            specialSwitch = "SkaterIkFootRight";
        }

        if (specialSwitch != string.Empty)
        {
            //Try to find special switch match
            for (int i = 0; i < boneArray.Length; ++i)
            {
                if (boneArray[i].name == specialSwitch)
                {
                    Util.DebugLog("FOUND IK BONE");
                    return boneArray[i];
                }
            }
        }

        // Find the closest bone via naming
        int closestBoneIndex = -1;
        int closestBoneDistance = int.MaxValue;
        for (int i = 0; i < boneArray.Length; ++i) {
            if (bone == boneArray[i]) {
                //Skip same bone
                continue;
            }

            int boneDifference = GetNumDifferentCharacters(bone.name, boneArray[i].name);
            if (boneDifference < closestBoneDistance && boneDifference < maxDifference) {
                closestBoneDistance = boneDifference;
                closestBoneIndex = i;
            }
        }

        if (closestBoneIndex != -1) {
            return boneArray[closestBoneIndex];
        }

        for (int i = 0; i < boneArray.Length; ++i) {
            if (bone == boneArray[i]) {
                //Skip same bone
                continue;
            }

            //Additional check for moment where left/right switched
            if (MatchDifferentPattern(bone.name, boneArray[i].name, PatternsA, PatternsB)) {
                return boneArray[i];
            }
        }

        return null;
    }


    //-----------
    private static bool MatchDifferentPattern(string A, string B, string[] patternsA, string[] patternsB) {
        for (int i = 0; i < patternsA.Length; ++i) {
            // Check if the correct pattern is in string A (one of the left/right patterns)
            int patternIndex = A.IndexOf(patternsA[i], StringComparison.InvariantCultureIgnoreCase);
            if (patternIndex != -1) {
                // Check if an opposite left or right pattern
                // (if left match to right, or vice versa)
                // is in string B
                int otherPatternIndex = -1;
                if (patternIndex < B.Length) {
                    otherPatternIndex = B.IndexOf(patternsB[i], patternIndex, StringComparison.InvariantCultureIgnoreCase);
                }

                // If both patterns exist
                if (otherPatternIndex != -1) {
                    // Ensure the pieces of the name before (and aftern) are the same
                    string startSection = A.Substring(0, patternIndex);
                    string otherSection = B.Substring(0, patternIndex);
                    if (String.Compare(startSection, otherSection, StringComparison.InvariantCultureIgnoreCase) == 0) {
                        int pattern1EndIndex = patternIndex + patternsA[i].Length;
                        int pattern2EndIndex = patternIndex + patternsB[i].Length;

                        //check the ending section as well. If the two names are the size,
                        //it will essentially look like dude_Thigh_Left = dude_Thigh_Right minus evaluating
                        //the patterns against each other
                        string endSection = A.Substring(pattern1EndIndex, A.Length-pattern1EndIndex);
                        string otherEndSection = B.Substring(pattern2EndIndex, B.Length-pattern2EndIndex);

                        if (String.Compare(endSection, otherEndSection, StringComparison.InvariantCultureIgnoreCase) == 0) {
                            return true;
                        }
                    }
                }
            }
        }

        //The same thing done above, but allowing B to serve as the start of the pattern match.
        for (int i = 0; i < patternsA.Length; ++i) {
            // Check if the correct pattern is in string A (one of the left/right patterns)
            int patternIndex = A.IndexOf(patternsB[i], StringComparison.InvariantCultureIgnoreCase);
            if (patternIndex != -1) {
                // Check if an opposite left or right pattern
                // (if left match to right, or vice versa)
                // is in string B
                int otherPatternIndex = -1;
                if (patternIndex < B.Length) {
                    otherPatternIndex = B.IndexOf(patternsA[i], patternIndex, StringComparison.InvariantCultureIgnoreCase);
                }

                // If both patterns exist
                if (otherPatternIndex != -1) {
                    // Ensure the pieces of the name before (and aftern) are the same
                    string startSection = A.Substring(0, patternIndex);
                    string otherSection = B.Substring(0, patternIndex);
                    if (String.Compare(startSection, otherSection, StringComparison.InvariantCultureIgnoreCase) == 0) {
                        int pattern1EndIndex = patternIndex + patternsB[i].Length;
                        int pattern2EndIndex = patternIndex + patternsA[i].Length;

                        //check the ending section as well. If the two names are the size,
                        //it will essentially look like dude_Thigh_Left = dude_Thigh_Right minus evaluating
                        //the patterns against each other
                        string endSection = A.Substring(pattern1EndIndex, A.Length - pattern1EndIndex);
                        string otherEndSection = B.Substring(pattern2EndIndex, B.Length - pattern2EndIndex);

                        if (String.Compare(endSection, otherEndSection, StringComparison.InvariantCultureIgnoreCase) == 0) {
                            return true;
                        }
                    }
                }
            }
        }

        return false;
    }

    private static int GetNumDifferentCharacters(string A, string B) {
        //We need to detect the index when A index is an extra character vs. when the index is identical
        int minLength = 0;
        int lengthDiff = 0;
        if (A.Length > B.Length) {
            minLength = B.Length;
            lengthDiff = A.Length - minLength;
        }
        else {
            minLength = A.Length;
            lengthDiff = B.Length - minLength;
        }

        //Base difference is dependent on the length difference
        int numDifferentLetters = lengthDiff;

        string tempA = A.ToLowerInvariant();
        string tempB = B.ToLowerInvariant();

        for (int i = 0; i < minLength; ++i) {
            if (tempA[i] != tempB[i]) {
                ++numDifferentLetters;
            }
        }

        return numDifferentLetters;
    }
}

public struct BonePair {
    public int LeftBoneIndex;
    public int RightBoneIndex;

    public BonePair(int leftBoneIndex, int rightBoneIndex) {
        this.LeftBoneIndex = leftBoneIndex;
        this.RightBoneIndex = rightBoneIndex;
    }
}
