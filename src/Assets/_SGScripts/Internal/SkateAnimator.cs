using UnityEngine;

/// <summary>
/// The leg animator, on a child of the rider.
/// 
/// After the animation has played and the board has put the board bone on the physical board (SkateBoard.PostAnim),
/// bends each leg (hip, knee, ankle) so that the foot stays where it is bound on the deck.
/// </summary>
public class SkateAnimator : MonoBehaviour {
	private Skater skater;
	private Vector3 leftFootOnDeck;			// ankle positions in deck space, taken from the bind pose
	private Vector3 rightFootOnDeck;
	private bool bound = false;
	
	// the bind pose, before anything moved the board bone (Skater.Teleport does, between Awake and Start)
	private void Awake()
	{
		Transform root = transform.root;
		Transform deck = root.Find("Skater/SkaterRoot/SkaterPelvis/SkaterBoardRoot/SkaterDeck");
		Transform ankleL = root.Find("Skater/SkaterRoot/SkaterPelvis/SkaterLLeg1/SkaterLLeg2/SkaterLLegAnkle");
		Transform ankleR = root.Find("Skater/SkaterRoot/SkaterPelvis/SkaterRLeg1/SkaterRLeg2/SkaterRLegAnkle");
		if (deck == null || ankleL == null || ankleR == null)
		{
			Util.DebugLog("SkateAnimator needs the rider's deck and ankle bones");
			return;
		}
		
		leftFootOnDeck = deck.InverseTransformPoint(ankleL.position);
		rightFootOnDeck = deck.InverseTransformPoint(ankleR.position);
		bound = true;
	}
	
	private void Start()
	{
		skater = transform.root.GetComponent<Skater>();
		if (skater == null)
			bound = false;
	}
	
	/// <summary>
	/// Called by the board after it placed itself, unless bailing or the state stops IK.
	/// </summary>
	public void LateTick()
	{
		if (!bound)
			return;
		
		// riding switch, the bones are mirrored: each foot takes the other's binding
		Vector3 leftTarget = skater.deck.TransformPoint(skater.fakey ? rightFootOnDeck : leftFootOnDeck);
		Vector3 rightTarget = skater.deck.TransformPoint(skater.fakey ? leftFootOnDeck : rightFootOnDeck);
		
		ReachWithLeg(skater.hipBoneL, skater.ankleBoneL, leftTarget);
		ReachWithLeg(skater.hipBoneR, skater.ankleBoneR, rightTarget);
	}
	
	/// <summary>
	/// Two bone IK: turns hip and knee so the ankle reaches target, keeping the knee bent to the side it is bent now.
	/// </summary>
	private void ReachWithLeg(Transform hip, Transform ankle, Vector3 target)
	{
		Transform knee = ankle.parent;
		if (hip == null || knee == null || knee == hip)
			return;
		
		Vector3 hipPos = hip.position;
		float upper = (knee.position - hipPos).magnitude;
		float lower = (ankle.position - knee.position).magnitude;
		Vector3 toTarget = target - hipPos;
		float dist = toTarget.magnitude;
		if (upper < 0.0001f || lower < 0.0001f || dist < 0.0001f)
			return;
		
		dist = Mathf.Clamp(dist, Mathf.Abs(upper - lower) + 0.0001f, upper + lower - 0.0001f);
		Vector3 dir = toTarget.normalized;
		
		// the knee bends toward its current side of the hip-ankle line, or forward if the leg is straight
		Vector3 legLine = ankle.position - hipPos;
		Vector3 pole = (knee.position - hipPos) - Vector3.Project(knee.position - hipPos, legLine);
		if (pole.sqrMagnitude < 0.000001f)
			pole = skater.myTransform.forward;
		Vector3 axis = Vector3.Cross(dir, pole);
		if (axis.sqrMagnitude < 0.000001f)
			return;
		axis.Normalize();
		
		float cosHip = (upper * upper + dist * dist - lower * lower) / (2 * upper * dist);
		float hipAngle = Mathf.Acos(Mathf.Clamp(cosHip, -1f, 1f)) * Mathf.Rad2Deg;
		Vector3 kneeTarget = hipPos + Quaternion.AngleAxis(hipAngle, axis) * dir * upper;
		
		hip.rotation = Quaternion.FromToRotation(knee.position - hipPos, kneeTarget - hipPos) * hip.rotation;
		knee.rotation = Quaternion.FromToRotation(ankle.position - knee.position, target - knee.position) * knee.rotation;
	}
}
