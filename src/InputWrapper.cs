/*
 * Tracks the primary mouse button as a touch-like pointer and exposes its position, press, hold
 * and release states and movement statistics through static members. LateUpdate on the scene
 * instance updates the shared static history once per frame. Other scripts' Update calls therefore
 * read statistics from the previous frame. Positions are flipped to a top-left origin and mapped
 * through the inverse of Screen.Matrix.
 */
using UnityEngine;

public class InputWrapper : MonoBehaviour
{
	/// <summary>
	/// Holds the last five per-frame movement deltas, newest at index 0.
	/// </summary>
	private static Vector2[] deltaSpeed = new Vector2[5];
	private static Vector2 smoothMoveSpeed = Vector2.zero;
	private static Vector2 lastPosition, startPosition;
	private static Vector2 totalMovement = Vector2.zero;
	private static float stationaryTime, downTime;
	
	static private Vector2 RawPosition
	{
		get{ return new Vector2(Input.mousePosition.x, UnityEngine.Screen.height - Input.mousePosition.y);}
	}	
	
	static public Vector2 InputPosition 
	{
		get
		{
			Vector2 retVal = Vector2.zero;
			if(InputUp)
			{
				// On the release frame this returns the position stored by the previous
				// LateUpdate, not the live mouse position.
				retVal = Screen.Matrix.inverse * new Vector4(lastPosition.x,lastPosition.y,0,1); 
			}
			else if(Input.GetMouseButton(0))
			{
				retVal = Screen.Matrix.inverse * new Vector4(Input.mousePosition.x, UnityEngine.Screen.height - Input.mousePosition.y,0,1); 
			}
			
			return retVal;
		}
	}
	
	static public bool InputDown
	{
		get{ return Input.GetMouseButtonDown(0);}
	}
	
	static public bool InputHold
	{
		get{ return Input.GetMouseButton(0);}
	}
	
	static public bool InputMoving
	{
		// Counts as moving when the smoothed per-frame delta exceeds one unit.
		get{ return smoothMoveSpeed.magnitude > 1f;}
	}
	
	static public bool InputStationary
	{
		get{ return !InputMoving;}
	}
	
	static public float StationaryTime
	{
		get{ return stationaryTime;}
	}

	static public float DownTime
	{
		get{ return downTime;}
	}
	
	static public Vector2 MoveSpeed
	{
		get{ return deltaSpeed[0];}
	}
	
	static public Vector2 SmoothMovement
	{
		get{ return smoothMoveSpeed;}
	}
	
	static public float SmoothMoveSpeed
	{
		get{ return Mathf.Sqrt(smoothMoveSpeed.x * smoothMoveSpeed.x + smoothMoveSpeed.y * smoothMoveSpeed.y);}
	}
	
	static public Vector2 StartPosition
	{
		get{ return startPosition;}
	}
	
	static public Vector2 TotalMovement
	{
		get{ return totalMovement;}
	}
	
	static public Vector2 AverageMovement
	{
		get{ return TotalMovement / DownTime;}
	}
	
	static public bool InputUp
	{
		get{ return Input.GetMouseButtonUp(0);}
	}
	
	void LateUpdate()
	{
		// Shifts the history one slot older and drops the oldest entry before this frame's delta
		// is written.
		for(int i = deltaSpeed.Length - 1; i > 0; --i)
		{
			deltaSpeed[i] = deltaSpeed[i-1];
		}
		
		if(InputDown)
		{
			startPosition = lastPosition = RawPosition;
		}

		deltaSpeed[0] = Input.GetMouseButton(0) ? InputPosition - lastPosition : Vector2.zero;

		if(InputHold)
		{
			//Calculate smooth movement
			Vector2 sum = Vector2.zero;
			int sampleCount = 0;
			for(int i = 0; i != deltaSpeed.Length; ++i)
			{
				// Near-zero samples are skipped so pauses don't dilute the average: deltas (4,0),
				// (0,0) and (2,0) average to (3,0).
				if(Mathf.Abs(deltaSpeed[i].x) < 0.01f && Mathf.Abs(deltaSpeed[i].y) < 0.01f)
				{
					continue;
				}
				
				sum += deltaSpeed[i];
				++sampleCount;
			}
			if(sampleCount > 0)
			{
				sum /= sampleCount;
			}
			
			smoothMoveSpeed = sum;

			//Count the finger is stationary time
			if(InputStationary)
			{
				stationaryTime += Time.deltaTime;
			}
			else
			{
				stationaryTime = 0;
			}
			
			downTime += Time.deltaTime;
			
			totalMovement += new Vector2(Mathf.Abs(deltaSpeed[0].x),Mathf.Abs(deltaSpeed[0].y));//Add delta speed
		}
		// On release every statistic resets, so the next press starts from zero.
		if(InputUp)
		{
			for(int i = 0; i != deltaSpeed.Length; ++i)
			{
				deltaSpeed[i] = Vector2.zero;
			}
			
			smoothMoveSpeed = Vector2.zero;
			
			totalMovement = Vector2.zero;
			
			stationaryTime = 0;
			downTime = 0;
		}
		
		// Kept for the next frame's delta. It reads as zero when the button is neither held nor
		// released this frame.
		lastPosition = InputPosition;
	}
}
