/*
 * Abstract screen contract; FadedIn is an optional hook that does nothing by default.
 */
using UnityEngine;

public abstract class BaseScreen {
	public abstract void Activate();

	public abstract void Leave();

	public abstract void Update();

	public abstract void Render();
    
    public virtual void FadedIn() {}
}
