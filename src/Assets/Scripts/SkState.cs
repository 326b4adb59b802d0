// One entry of the rider's state table (Skater.InitializeStates): what a Loco state lets the physics and animation do.
public class SkState {
	[System.Flags]
	public enum Flags {
		GROUND_SNAPPING = 1 << 0,				// follow the ground under the wheels, turn from touch input
		LANDING = 1 << 1,
		LAUNCHING = 1 << 2,
		GRINDING = 1 << 3,
		VERTICAL = 1 << 4,
		NO_GRAV = 1 << 5,
		NO_TURN = 1 << 6,
		STOP_IK = 1 << 7,
		OFF_BOARD = 1 << 8,
		ON_BACK_WHEELS = 1 << 9,
		ON_FRONT_WHEELS = 1 << 10,
		NO_BOARD_ROT_FROM_COLL = 1 << 11,
		NO_BOARD_ROT_FROM_ANIM = 1 << 12,
		IGNORE_GROUND_SNAP_COLLISION = 1 << 13,
		TORSO_TRACKING = 1 << 14,
		S_NO_GOOD = 1 << 15					// no safe position is taken and no teleport is allowed in this state
	}
	
	private Flags flags;
	
	public SkState(Flags f) {
		flags = f;
	}
	
	public void AddFlag(Flags f) {
		flags |= f;
	}
	
	public void RemoveFlag(Flags f) {
		flags &= ~f;
	}
	
	private bool Has(Flags f) {
		return (flags & f) != 0;
	}
	
	public bool groundSnapping { get { return Has(Flags.GROUND_SNAPPING); } }
	public bool landing { get { return Has(Flags.LANDING); } }
	public bool launching { get { return Has(Flags.LAUNCHING); } }
	public bool grinding { get { return Has(Flags.GRINDING); } }
	public bool vertical { get { return Has(Flags.VERTICAL); } }
	public bool noGravity { get { return Has(Flags.NO_GRAV); } }
	public bool noTurnInput { get { return Has(Flags.NO_TURN); } }
	public bool turnOffIK { get { return Has(Flags.STOP_IK); } }
	public bool amOffBoard { get { return Has(Flags.OFF_BOARD); } }
	public bool onBackWheels { get { return Has(Flags.ON_BACK_WHEELS); } }
	public bool onFrontWheels { get { return Has(Flags.ON_FRONT_WHEELS); } }
	public bool noBoardRotFromColl { get { return Has(Flags.NO_BOARD_ROT_FROM_COLL); } }
	public bool noBoardRotFromAnim { get { return Has(Flags.NO_BOARD_ROT_FROM_ANIM); } }
	public bool ignoreGroundSnapCollision { get { return Has(Flags.IGNORE_GROUND_SNAP_COLLISION); } }
	public bool torsoTracking { get { return Has(Flags.TORSO_TRACKING); } }
	public bool sNoGood { get { return Has(Flags.S_NO_GOOD); } }
}
