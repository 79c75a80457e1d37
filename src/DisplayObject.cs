/*
 * Base for drawable objects, holding position, scale, colour, anchor and scale mode. Each anchor
 * edge flag shifts positions by Screen.SCREEN_OFFSET_FACTOR: CalcDrawPosition applies the shift
 * for drawing and CalcNormalPosition undoes it. Setting AnchorFlag also rebuilds the scale pivot.
 */
using UnityEngine;

public abstract class DisplayObject {
	private Vector2 position;
	private Vector2 scalePivot;
	private Color colour;
	private Vector2 scale;
	
	private AnchorPointFlag anchorFlag;
	private ScaleMode scaleMode;
	
	/// <summary>
	/// The anchor field is set directly, so the AnchorFlag setter does not run and scalePivot stays
	/// at zero.
	/// </summary>
	public DisplayObject() {
		scale = Vector2.one;
		anchorFlag = AnchorPointFlag.Mid;
		ScaleMode = global::ScaleMode.ScreenFactor;
		colour = Color.white;
	}
	
	public virtual Vector2 Position {
		get { return position; }
		set { position = value; }
	}
	
	/// <summary>
	/// Inverse of CalcDrawPosition; for example, Left and Top flags add SCREEN_OFFSET_FACTOR to
	/// both axes.
	/// </summary>
	protected Vector2 CalcNormalPosition(Vector2 position) {
		if ((anchorFlag & AnchorPointFlag.Left) == AnchorPointFlag.Left) {
			position.x += Screen.SCREEN_OFFSET_FACTOR.x;
		}
		if ((anchorFlag & AnchorPointFlag.Right) == AnchorPointFlag.Right) {
			position.x -= Screen.SCREEN_OFFSET_FACTOR.x;
		}
		if ((anchorFlag & AnchorPointFlag.Top) == AnchorPointFlag.Top) {
			position.y += Screen.SCREEN_OFFSET_FACTOR.y;
		}
		if ((anchorFlag & AnchorPointFlag.Bottom) == AnchorPointFlag.Bottom) {
			position.y -= Screen.SCREEN_OFFSET_FACTOR.y;
		}
		return position;
	}
	
	/// <summary>
	/// Example: with Right set and an offset x of 10, a stored x of 100 draws at 110; Left and
	/// Right together cancel.
	/// </summary>
	protected Vector2 CalcDrawPosition(Vector2 position) {
		if ((anchorFlag & AnchorPointFlag.Left) == AnchorPointFlag.Left) {
			position.x -= Screen.SCREEN_OFFSET_FACTOR.x;
		}
		if ((anchorFlag & AnchorPointFlag.Right) == AnchorPointFlag.Right) {
			position.x += Screen.SCREEN_OFFSET_FACTOR.x;
		}
		if ((anchorFlag & AnchorPointFlag.Top) == AnchorPointFlag.Top) {
			position.y -= Screen.SCREEN_OFFSET_FACTOR.y;
		}
		if ((anchorFlag & AnchorPointFlag.Bottom) == AnchorPointFlag.Bottom) {
			position.y += Screen.SCREEN_OFFSET_FACTOR.y;
		}
		return position;
	}
	
	public Vector2 DrawPosition {
		get { return CalcDrawPosition(position); }
	}
	
	public Vector2 ScalePivot {
		get { return scalePivot; }
	}
	
	public virtual Color Colour {
		get { return colour; }
		set { colour = value; }
	}
	
	public Vector2 Scale {
		get { return scale; }
		set { scale = value; }
	}
	
	public virtual AnchorPointFlag AnchorFlag {
		get { return anchorFlag; }
		set {
			// Position is rewritten after the flag changes so an overriding Position setter runs
			// again under the new anchor.
			Vector2 pos = Position;
			anchorFlag = value;
			Position = pos;
			
			// The pivot restarts at zero and each flagged edge moves it half a unit toward that
			// side, so Right and Bottom give (0.5, 0.5).
			scalePivot = new Vector2(0f, 0f);
			
			if ( (anchorFlag & AnchorPointFlag.Left) == AnchorPointFlag.Left ) {
				scalePivot.x -= 0.5f;
			}
			if ( (anchorFlag & AnchorPointFlag.Right) == AnchorPointFlag.Right ) {
				scalePivot.x += 0.5f;
			}
			if ( (anchorFlag & AnchorPointFlag.Top) == AnchorPointFlag.Top ) {
				scalePivot.y -= 0.5f;
			}
			if ( (anchorFlag & AnchorPointFlag.Bottom) == AnchorPointFlag.Bottom ) {
				scalePivot.y += 0.5f;
			}
		}
	}
	
	public virtual ScaleMode ScaleMode {
		get { return scaleMode; }
		set { scaleMode = value; }
	}
}
