/*
 * Keeps one view visible at a time: assigning CurrentView hides the old view, shows the new one
 * and remembers the old one as PrevView.
 */
using UnityEngine;

public class ViewManager : Singleton<ViewManager> {

	protected ViewManager () { }

	IView _prevView;
	IView _currentView;

	public IView PrevView {
		get { return _prevView; }
	}

	public IView CurrentView {
		get { return _currentView; }
		set {
			// Null and the view that is already current are ignored, so a repeated assignment does
			// not overwrite PrevView.
			if (value == null || value == _currentView) { return; }
			_prevView = _currentView;
			if (_currentView != null) { _currentView.Visible = false; }
			_currentView = value;
			_currentView.Visible = true;
		}
	}
}
