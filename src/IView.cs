/// <summary>
/// A screen or window that ViewManager switches: it hides the current view and shows the new one.
/// </summary>
public interface IView {
	bool Visible { get; set; }
}
