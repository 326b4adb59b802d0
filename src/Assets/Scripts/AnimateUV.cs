using UnityEngine;

public class AnimateUV : MonoBehaviour
{
	public enum LoopType
	{
		Forever,
		Pingpong,
		Once,
	}

	public Material MaterialToAnimate;
	public LoopType _MoveLoopType;
	public LoopType _RotateLoopType;
	
	public Vector2 MoveVelocity;
	public Vector2 InitialMoveOffset;
	public float RotationVelocity;
	public float InitialRotationAngle;
	public Vector2 RotateAround;
	
	private Vector2 CurrentMoveOffset;
	private float CurrentRotationAngle;
	
	//--------------------
	private void Start()
	{
		//If Material is not initialised, get the material
		//from the component
		if (this.MaterialToAnimate == null)
		{
			MaterialToAnimate = renderer.material;
		}
		
		//If we still don't have a material
		//error
		if (MaterialToAnimate == null)
		{
			throw new System.Exception("No material set for animation");
		}
	
		//If we are moving in a negative direction
		//Start at 1,1 and the loop type will bring it to 0,0
		//once it starts
		//--------------------
		if (this._MoveLoopType == LoopType.Pingpong)
		{
	
			if (MoveVelocity.x < 0.0f)
			{
				CurrentMoveOffset .x = 1.0f;
			}
	
			if (MoveVelocity.y < 0.0f)
			{
				CurrentMoveOffset.y = 1.0f;
			}
		}
		
		//If we are rotating negative and pingpong
		//the texture, set it to start moving backwards
		//--------------------
		if (this._RotateLoopType == AnimateUV.LoopType.Pingpong)
		{
			if (this.RotationVelocity < 0.0f)
			{
				CurrentRotationAngle = 360.0f;
			}
		}
		
		//We shouldn't need to set any mesh information
		//ajdust based on move velecoity direction
		//OR rotation direction
		//As caluclations will be done in the shader
	}
	
	//--------------------
	private void Update ()
	{
		//First move the tecture by the move
		//velecoty
		this.CurrentMoveOffset += Time.deltaTime*MoveVelocity;
		if (this._MoveLoopType == LoopType.Forever)
		{
			//If we are repeating, perform the repeat action
			//on each offset value
			this.CurrentMoveOffset.x = Mathf.Repeat(this.CurrentMoveOffset.x, 1.0f);
			this.CurrentMoveOffset.y = Mathf.Repeat(this.CurrentMoveOffset.y, 1.0f);
		}
		else if (this._MoveLoopType == LoopType.Pingpong)
		{
			//If we are pinging
			//flip velocity
			if (this.CurrentMoveOffset.x >= 1.0f || this.CurrentMoveOffset.x <= 0.0f)
			{
				this.MoveVelocity.x = -this.MoveVelocity.x;
			}
	
			if (this.CurrentMoveOffset.y >= 1.0f || this.CurrentMoveOffset.y <= 0.0f)
			{
				this.MoveVelocity.y = -this.MoveVelocity.y;
			}
		}
		else if (this._MoveLoopType == LoopType.Once)
		{
			//If we are only animated once
			//clamp our values between -1 and 1
			this.CurrentMoveOffset.x = Mathf.Clamp(this.CurrentMoveOffset.x, -1.0f, 1.0f);
			this.CurrentMoveOffset.y = Mathf.Clamp(this.CurrentMoveOffset.y, -1.0f, 1.0f);
		}
		
		
		//We can now rotate our texture
		this.CurrentRotationAngle += this.RotationVelocity * Time.deltaTime;
		if (this._RotateLoopType == LoopType.Forever)
		{
			//If we are repeating, perform the repeat action
			//on the angle
			this.CurrentRotationAngle = Mathf.Repeat(this.CurrentRotationAngle, 360.0f);
		}
		else if (this._RotateLoopType == LoopType.Pingpong)
		{
			//If we are pinging
			//flip velocity
			if (this.CurrentRotationAngle >= 360.0f || this.CurrentRotationAngle <= 0.0f)
			{
				this.RotationVelocity = -this.RotationVelocity;
			}
		}
		else if (this._RotateLoopType == LoopType.Once)
		{
			//If we are only animated once
			//clamp our values between -360 and 360
			this.CurrentRotationAngle = Mathf.Clamp(this.CurrentRotationAngle, -360.0f, 360.0f);
		}
		
		//Now we need to pass the new texture transform
		//matrix to the shader
		Quaternion rotation = Quaternion.AngleAxis(this.CurrentRotationAngle+this.InitialRotationAngle, Vector3.forward);
		Matrix4x4 transform = Matrix4x4.TRS(-this.RotateAround, Quaternion.identity, Vector3.one);
		transform = Matrix4x4.TRS(Vector3.zero, rotation, Vector3.one) * transform;
		transform = Matrix4x4.TRS(this.RotateAround + this.CurrentMoveOffset + this.InitialMoveOffset, Quaternion.identity, Vector3.one) * transform;
		this.MaterialToAnimate.SetMatrix("_TexTransform", transform);
	}
}
