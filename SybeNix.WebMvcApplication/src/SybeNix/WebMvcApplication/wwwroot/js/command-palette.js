// The command palette (_CommandPalettePartial): Ctrl+K (Cmd+K) or its button opens it over the page's commands, the
// elements that its host's data-command-source-selector finds (links, menu entries, the page's own actions). The search
// filters them by their text; the arrow keys move, Enter opens (clicks) the selected one, Escape closes, Ctrl+/ shows
// the shortcuts. Favorites and the last commands opened are kept in the browser's storage under the host's storage key.
(function () {
    const host = document.querySelector('[data-command-palette]');
    if (!host) return;
    const dialog = host.querySelector('[data-command-palette-dialog]');
    const search = host.querySelector('[data-command-palette-search]');
    const results = host.querySelector('[data-command-palette-results]');
    const status = host.querySelector('[data-command-palette-status]');
    const help = host.querySelector('[data-command-palette-help-panel]');
    const helpButton = host.querySelector('[data-command-palette-help]');
    const label = name => host.getAttribute('data-label-' + name) || name;
    let options = [];
    let active = -1;

    function readState() {
        try { return JSON.parse(localStorage.getItem(host.dataset.commandStorageKey)) || {}; } catch { return {}; }
    }
    function writeState(state) {
        try { localStorage.setItem(host.dataset.commandStorageKey, JSON.stringify(state)); } catch { /* no storage: nothing is kept */ }
    }
    function commands() {
        const seen = new Set();
        return [...document.querySelectorAll(host.dataset.commandSourceSelector)]
            .filter(element => !host.contains(element))
            .map(element => {
                const text = (element.getAttribute('aria-label') || element.textContent || element.title || '').replace(/\s+/g, ' ').trim();
                const target = element.getAttribute('href') || element.closest('form')?.getAttribute('action') || element.id;
                return { element, text, id: text + '|' + target };
            })
            .filter(command => command.text && !seen.has(command.id) && seen.add(command.id));
    }
    function render() {
        const all = commands();
        const state = readState();
        const favorites = state.favorites || [];
        const query = search.value.trim().toLowerCase();
        const known = ids => ids.map(id => all.find(command => command.id === id)).filter(Boolean);
        const sections = query
            ? [['results', all.filter(command => command.text.toLowerCase().includes(query))]]
            : [['favorites', known(favorites)], ['recents', known(state.recents || [])], ['all', all]];
        results.replaceChildren();
        options = [];
        for (const [name, list] of sections.filter(([, list]) => list.length)) {
            results.append(Object.assign(document.createElement('h3'), { textContent: label(name) }));
            for (const command of list) {
                const favorite = favorites.includes(command.id);
                const option = Object.assign(document.createElement('div'), { className: 'garravio-command-palette-item', id: 'garravioCommand' + options.length });
                option.setAttribute('role', 'option');
                const star = Object.assign(document.createElement('button'),
                    { type: 'button', textContent: favorite ? '★' : '☆', title: label(favorite ? 'remove-favorite' : 'add-favorite') });
                star.addEventListener('click', event => { event.stopPropagation(); toggleFavorite(command.id); });
                option.append(Object.assign(document.createElement('span'), { textContent: command.text }), star);
                option.addEventListener('click', () => run(command));
                results.append(option);
                options.push({ option, command });
            }
        }
        if (!options.length) results.append(Object.assign(document.createElement('p'), { textContent: label('empty') }));
        status.textContent = options.length ? '' : label('empty');
        select(options.length ? 0 : -1);
    }
    function select(index) {
        active = index;
        options.forEach((entry, i) => entry.option.setAttribute('aria-selected', i === index ? 'true' : 'false'));
        if (index < 0) return search.removeAttribute('aria-activedescendant');
        options[index].option.scrollIntoView({ block: 'nearest' });
        search.setAttribute('aria-activedescendant', options[index].option.id);
    }
    function toggleFavorite(id) {
        const state = readState();
        const favorites = state.favorites || [];
        state.favorites = favorites.includes(id) ? favorites.filter(favorite => favorite !== id) : [...favorites, id];
        writeState(state);
        render();
    }
    function run(command) {
        const state = readState();
        state.recents = [command.id, ...(state.recents || []).filter(id => id !== command.id)].slice(0, 5);
        writeState(state);
        dialog.close();
        command.element.click();
    }
    function open() {
        if (dialog.open) return;
        search.value = '';
        render();
        dialog.showModal();
        search.focus();
    }
    function toggleHelp() {
        help.hidden = !help.hidden;
        helpButton.setAttribute('aria-pressed', String(!help.hidden));
    }
    host.querySelector('[data-command-palette-open]').addEventListener('click', open);
    host.querySelector('[data-command-palette-close]').addEventListener('click', () => dialog.close());
    helpButton.addEventListener('click', toggleHelp);
    search.addEventListener('input', render);
    search.addEventListener('keydown', event => {
        if ((event.key === 'ArrowDown' || event.key === 'ArrowUp') && options.length) {
            event.preventDefault();
            select((active + (event.key === 'ArrowDown' ? 1 : options.length - 1)) % options.length);
        } else if (event.key === 'Enter' && active >= 0) {
            event.preventDefault();
            run(options[active].command);
        }
    });
    document.addEventListener('keydown', event => {
        if (!(event.ctrlKey || event.metaKey) || event.altKey) return;
        if (event.key.toLowerCase() === 'k') {
            event.preventDefault();
            open();
        } else if (event.key === '/') {
            event.preventDefault();
            if (dialog.open) toggleHelp(); else { open(); help.hidden = true; toggleHelp(); }
        }
    });
})();
