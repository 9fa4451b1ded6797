// The working state of a page's grids (window.garravioSavedViews): the state a grid had for a query, kept for the browser
// session, so that coming back to the same query (reload, back) shows the grid as it was left; another query starts
// from the stored layout.
window.garravioSavedViews = (function () {
	function storageKey(logicalKey) {
		return 'garravio.savedViews.working.' + window.location.pathname + '.' + logicalKey;
	}

	function read(logicalKey) {
		try { return JSON.parse(window.sessionStorage.getItem(storageKey(logicalKey))); } catch { return null; }
	}

	function write(logicalKey, query, state) {
		try { window.sessionStorage.setItem(storageKey(logicalKey), JSON.stringify({ query: query, state: state })); } catch { /* the grid works without it */ }
	}

	return {
		// The session's state of this query where there is one, else the layout state given.
		loadWorkingState(logicalKey, layoutState, query) {
			const working = read(logicalKey);
			return working && working.query === query && working.state ? working.state : layoutState;
		},
		// Keeps the grid's current state (through options.layout) as the working state of options.query.
		restoreWorkingContext(logicalKey, component, options) {
			write(logicalKey, options.query, options.layout ? options.layout(component.state()) : component.state());
		},
		// The grid now shows another query: its state is kept under that query.
		changeWorkingQuery(logicalKey, component, query) {
			write(logicalKey, query, component.state());
		}
	};
})();
