/*
 * Draws the background texture in raw screen pixels, swapping GUI.matrix for identity and
 * restoring it afterwards.
 */
using UnityEngine;

public class Background : DisplayObject {
	private GUIWrapper visual;

	public Background() {
		visual = new GUIWrapper("background.png");
	}
	
	public void Render() {
		Matrix4x4 oldMatrix = GUI.matrix;
		GUI.matrix = Matrix4x4.identity;

		// Taking the larger axis factor makes the scaled texture cover both dimensions; its bottom
		// edge is placed at Screen.ABSOLUTE_HEIGHT.
		float ratio = Mathf.Max(UnityEngine.Screen.width / Screen.SCREEN_SIZE.x, UnityEngine.Screen.height / Screen.SCREEN_SIZE.y);
		GUI.DrawTextureWithTexCoords(new Rect( 0, Screen.ABSOLUTE_HEIGHT - (visual.size.y * ratio), visual.size.x * ratio, visual.size.y * ratio), visual.Visual, visual.texRect);
		
		GUI.matrix = oldMatrix;
	}
}
