/*
 * Abstract base for a 2D entity that stores position and rotation as previous and current pairs,
 * plus scale, a sprite id, an entity state and a collision state. The rotation setters keep each
 * axis near ±π, so angles assigned through the properties come back normalised. Subclasses supply
 * Update and Render, both given deltaTime, and the activate and deactivate hooks.
 */
using UnityEngine;

public abstract class CEntity {
	
	/// <summary>
	/// Assigning these protected fields directly skips the wrapping in the rotation setters and
	/// stores the raw angle.
	/// </summary>
	protected Vector2 previousRotation;
	protected Vector2 currentRotation;
	protected Vector2 previousPosition;
	protected Vector2 currentPosition;
	protected Vector2 scale;
	
	protected int spriteID;
	
	protected EntityState entityState;
	protected CollisionState collisionState;
	
	public CollisionState CollisionState
	{
		get {return collisionState;}
		set {collisionState = value;}
	}
	
	public EntityState EntityState
	{
		get {return entityState;}
		set {entityState = value;}
	}
	
	/// <summary>
	/// Values past ±π wrap round by 2π: 3.5 becomes 3.5 - 2π.
	/// </summary>
	public Vector2 PreviousRotation
	{
		get {return previousRotation;}
		set{ 
			previousRotation = value;
			if( previousRotation.y > System.Math.PI )
			{
				previousRotation.y -= 2 * Mathf.PI;
			}
			else if ( previousRotation.y < -System.Math.PI )
			{
				previousRotation.y += 2 * Mathf.PI;
			}
			
			if( previousRotation.x > System.Math.PI )
			{
				previousRotation.x -= 2 * Mathf.PI;
			}
			else if ( previousRotation.x < -System.Math.PI )
			{
				previousRotation.x += 2 * Mathf.PI;
			}
		}
	}
	/// <summary>
	/// Wraps the same way as PreviousRotation, each axis on its own. Exactly π or -π is kept, and a
	/// single 2π step is applied, so 7.0 becomes about 0.72.
	/// </summary>
	public Vector2 CurrentRotation
	{
		get {return currentRotation;}
		set{ 
			currentRotation = value;
			if( currentRotation.y > System.Math.PI )
			{
				currentRotation.y -= 2 * Mathf.PI;
			}
			else if ( currentRotation.y < -System.Math.PI )
			{
				currentRotation.y += 2 * Mathf.PI;
			}
			
			if( currentRotation.x > System.Math.PI )
			{
				currentRotation.x -= 2 * Mathf.PI;
			}
			else if ( currentRotation.x < -System.Math.PI )
			{
				currentRotation.x += 2 * Mathf.PI;
			}
		}
	}
	
	public Vector2 PreviousPosition
	{
		get{ return previousPosition; }
		set{ previousPosition = value; }
	}
	
	public Vector2 CurrentPosition
	{
		get{ return currentPosition; }
		set{ currentPosition = value; }
	}
	
	public Vector2 Scale
	{
		get{ return scale; }
		set{ scale = value; }
	}

	public int SpriteID
	{
		get{ return spriteID; }
		set{ spriteID = value; }
	}	
	
	/// <summary>
	/// Previous and current values start equal, so the first frame sees no movement. The rotation
	/// goes through the wrapping setters.
	/// </summary>
	protected CEntity( Vector2 position, Vector2 scale, Vector2 rotation, EntityState entityState, int spriteID )
	{
		PreviousPosition = CurrentPosition = position;
		PreviousRotation = CurrentRotation = rotation;
		Scale = scale;
		EntityState = entityState;
		SpriteID = spriteID;
	}
	
	public abstract void Update( float deltaTime );
	public abstract void Render( float deltaTime );
	
	public abstract void onActivate();
	public abstract void onDeactivate();
}
