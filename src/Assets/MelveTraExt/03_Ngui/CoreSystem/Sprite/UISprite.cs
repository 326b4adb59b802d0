using UnityEngine; 

public abstract class UISprite
{
	/// 
	/// set this to anything other than IDENTITY matrix to perform a transform on the sprite after and
	/// therefore outside of its layout.
	/// 
	
	public Matrix4x4 transformMatrix = Matrix4x4.identity;
	public Vector2 spriteSize = new Vector2(0.0f,0.0f);
	/// 
	/// please use SetDepth to access this variable for setting, use GetDepth to get it
	/// 
	public float depth;
	
	/// <summary>
	/// Every setter below is abstract. The fields here only cache state that subclasses keep in
	/// step.
	/// </summary>
	abstract public void Enable(bool enable);
	
	abstract public void Update(string text);
	
	abstract public void SetPosition(float x,float y);
	abstract public void SetBarLimits(float start,float end);
	abstract public void ClipSprite(float topPos, float botPos, float leftPos, float rightPos, bool ignoreHorizontal);
	abstract public void ApplyTransform(Matrix4x4 transformMatrix);
	abstract public void SetAlpha(float alpha);
	abstract public void SetDepth(float depth);
	abstract public void SetScreenCoords(Rect screenCoords);
	abstract public void SetTexCoords(Rect texCoords);
	abstract public UISprite Clone(Transform newParent);
	abstract public Vector2 GetScreenPosition();
	abstract public void SetColor(Color color);
	virtual public Vector2 GetCenter()
	{
		// The centre lies below the origin, so y is negative. A 100x40 sprite gives (50, -20).
		return new Vector2(spriteSize.x / 2f, -spriteSize.y /2f);
	}
	
	public float GetDepth()
	{
		return depth;
	}
	
	/// 
	/// call this function when you don't need this sprite
	/// 
	abstract public void Destroy();
}
