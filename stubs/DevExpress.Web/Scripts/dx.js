// Stand-in for the vendor's client library: a client object per control (window[ClientInstanceName]) with the
// methods the site's scripts call, client events, and callbacks posted with the page's form.
(function () {
    var dx = window.dx = { controls: {}, types: {} };

    function fn(source) {
        if (!source) return null;
        try { return eval('(' + source + ')'); } catch (e) { return null; }
    }

    function byId(id) { return id ? document.getElementById(id) : null; }

    function runScripts(element) {
        var scripts = element.getElementsByTagName('script');
        for (var i = 0; i < scripts.length; i++) eval(scripts[i].text);
    }

    dx.syncAll = function () {
        for (var id in dx.controls) if (dx.controls[id].sync) dx.controls[id].sync();
    };

    /// Posts the form with the callback's target and argument; hands the result (or the error) on.
    dx.callback = function (uniqueId, argument, done, failed) {
        dx.syncAll();
        var form = document.forms[0], parts = [];
        for (var i = 0; i < form.elements.length; i++) {
            var el = form.elements[i];
            if (!el.name || el.disabled || el.type === 'file' || el.type === 'submit' || el.type === 'button') continue;
            if ((el.type === 'checkbox' || el.type === 'radio') && !el.checked) continue;
            if (el.tagName === 'SELECT') {
                for (var j = 0; j < el.options.length; j++)
                    if (el.options[j].selected) parts.push(encodeURIComponent(el.name) + '=' + encodeURIComponent(el.options[j].value));
                continue;
            }
            parts.push(encodeURIComponent(el.name) + '=' + encodeURIComponent(el.value));
        }
        parts.push('__CALLBACKID=' + encodeURIComponent(uniqueId));
        parts.push('__CALLBACKPARAM=' + encodeURIComponent(argument));
        var request = new XMLHttpRequest();
        request.open('POST', form.action, true);
        request.setRequestHeader('Content-Type', 'application/x-www-form-urlencoded');
        request.onreadystatechange = function () {
            if (request.readyState !== 4) return;
            var text = request.responseText || '';
            if (request.status !== 200 || text.charAt(0) === 'e') {
                (failed || alert)(text.charAt(0) === 'e' ? text.substring(1) : 'Error ' + request.status);
                return;
            }
            var prefix = /^(\d+)\|/.exec(text);
            if (prefix) text = text.substring(prefix[0].length + parseInt(prefix[1], 10));
            var answer = JSON.parse(text);
            if (answer.error) { (failed || alert)(answer.error); return; }
            if (answer.redirect) { window.location.href = answer.redirect; return; }
            done(answer.result);
        };
        request.send(parts.join('&'));
    };

    function Control(p) {
        this.p = p;
        this.name = p.name;
        this.el = byId(p.id);
        this.events = {};
        for (var k in p.events) this.events[k] = fn(p.events[k]);
        for (var key in p) if (key.indexOf('cp') === 0) this[key] = p[key];
    }
    Control.prototype = {
        raise: function (name, e) { e = e || {}; var h = this.events[name]; if (h) h(this, e); return e; },
        GetMainElement: function () { return this.el; },
        input: function () { return byId(this.p.input); },
        SetVisible: function (v) { if (this.el) this.el.style.display = v ? '' : 'none'; },
        GetVisible: function () { return !!this.el && this.el.style.display !== 'none'; },
        SetClientVisible: function (v) { this.SetVisible(v); },
        SetEnabled: function (v) { var i = this.input() || this.el; if (i) i.disabled = !v; },
        GetEnabled: function () { var i = this.input() || this.el; return !!i && !i.disabled; },
        Focus: function () { var i = this.input() || this.el; if (i && i.focus) i.focus(); },
        PerformCallback: function (argument) {
            var self = this;
            self.raise('BeginCallback');
            dx.callback(self.p.uniqueId, argument == null ? '' : String(argument), function (result) {
                self.onCallback(result, argument);
                self.raise('EndCallback');
            }, function (message) { self.raise('CallbackError', { message: message }); alert(message); });
        },
        onCallback: function () { },
        init: function () { },
        // A required editor refuses an empty value: its error text shows until the value is given.
        Validate: function () {
            var v = this.GetValue ? this.GetValue() : null, valid = !this.p.required || (v != null && String(v) !== ''), error = byId(this.p.id + '_E');
            if (error) error.style.display = valid ? 'none' : '';
            return valid;
        }
    };

    /// Checks the shown editors of a validation group; false when one of them refuses its value.
    dx.validateGroup = function (group) {
        var valid = true;
        for (var id in dx.controls) {
            var c = dx.controls[id];
            if (c.p.required && c.p.group === (group || '') && c.el && c.el.offsetParent !== null) valid = c.Validate() && valid;
        }
        return valid;
    };

    function type(name, methods, base) {
        var B = base || Control;
        var T = function (p) { B.call(this, p); };
        T.prototype = Object.create(B.prototype);
        for (var k in methods) T.prototype[k] = methods[k];
        dx.types[name] = T;
        return T;
    }

    var Edit = type('Edit', {
        init: function () { var self = this, i = this.input(); if (i) i.addEventListener('change', function () { self.raise('ValueChanged'); self.raise('TextChanged'); }); },
        GetValue: function () { var i = this.input(); return i ? i.value : null; },
        SetValue: function (v) { var i = this.input(); if (i) i.value = v == null ? '' : v; },
        GetText: function () { return this.GetValue(); },
        SetText: function (v) { this.SetValue(v); },
        GetChecked: function () { var i = this.input(); return !!i && i.checked; },
        SetChecked: function (v) { var i = this.input(); if (i) i.checked = !!v; }
    });
    type('ListEdit', {
        init: function () {
            var self = this, i = this.input();
            if (i) i.addEventListener('change', function () {
                self.raise('SelectedIndexChanged');
                self.raise('ValueChanged');
                if (self.p.autoPostBack) window.__doPostBack(self.p.uniqueId, '');
            });
        },
        GetSelectedIndex: function () { var i = this.input(); return i ? parseInt(i.value, 10) : -1; },
        SetSelectedIndex: function (index) { var i = this.input(); if (i) i.value = String(index); },
        GetValue: function () { var index = this.GetSelectedIndex(); return index >= 0 ? this.p.values[index] : null; },
        SetValue: function (v) { this.SetSelectedIndex(this.p.values.indexOf(v == null ? '' : String(v))); },
        GetText: function () { var i = this.input(); return i && i.selectedIndex >= 0 ? i.options[i.selectedIndex].text : ''; },
        GetItemCount: function () { return this.p.values.length; },
        GetSelectedValues: function () {
            var i = this.input(), values = [];
            if (i) for (var k = 0; k < i.options.length; k++) if (i.options[k].selected && i.options[k].value !== '-1') values.push(this.p.values[parseInt(i.options[k].value, 10)]);
            return values;
        },
        SelectValues: function (values) {
            var i = this.input();
            if (i) for (var k = 0; k < i.options.length; k++) i.options[k].selected = values.indexOf(this.p.values[parseInt(i.options[k].value, 10)]) >= 0;
        },
        // A list box's callback answers with its items.
        onCallback: function (result) {
            var i = this.input();
            if (!i || !result) return;
            i.innerHTML = i.multiple ? '' : '<option value="-1" selected hidden></option>';
            for (var k = 0; k < result.texts.length; k++) i.appendChild(new Option(result.texts[k], String(k)));
            this.p.values = result.values;
        }
    }, Edit);
    type('Button', {
        init: function () {
            var self = this;
            if (this.el) this.el.addEventListener('click', function (event) {
                if (self.p.validate && !dx.validateGroup(self.p.group)) { event.preventDefault(); return; }
                var e = self.raise('Click', { processOnServer: self.el.type === 'submit' });
                if (!e.processOnServer) event.preventDefault();
            });
        },
        SetText: function (text) { if (this.el) this.el.textContent = text; },
        DoClick: function () { if (this.el) this.el.click(); }
    });
    type('Label', {
        GetText: function () { return this.el ? this.el.textContent : ''; },
        SetText: function (text) { if (this.el) this.el.textContent = text; }
    });
    type('HyperLink', {
        SetNavigateUrl: function (url) { if (this.el) this.el.href = url; },
        SetText: function (text) { if (this.el) this.el.textContent = text; }
    });
    type('HiddenField', {
        values: function () { try { return JSON.parse(this.el.value || '{}'); } catch (e) { return {}; } },
        store: function (values) { this.el.value = JSON.stringify(values); },
        Get: function (key) { return this.values()[key]; },
        Set: function (key, value) { var v = this.values(); v[key] = value; this.store(v); },
        Add: function (key, value) { this.Set(key, value); },
        Contains: function (key) { return this.values().hasOwnProperty(key); },
        Remove: function (key) { var v = this.values(); delete v[key]; this.store(v); }
    });
    type('Callback', {
        onCallback: function (result, parameter) { this.raise('CallbackComplete', { result: result, parameter: parameter }); }
    });
    type('Panel', {});
    type('CallbackPanel', {
        onCallback: function (result) { if (this.el) { this.el.innerHTML = result; runScripts(this.el); } }
    });
    type('LoadingPanel', {
        Show: function () { this.SetVisible(true); },
        Hide: function () { this.SetVisible(false); }
    });
    type('Popup', {
        init: function () {
            var self = this;
            if (!this.el) return;
            var close = this.el.querySelector('.dx-popup-close');
            if (close) close.addEventListener('click', function () { self.Hide(); });
            if (this.p.showOnLoad) this.Show();
        },
        Show: function () { this.SetVisible(true); this.raise('PopUp'); },
        Hide: function () { this.SetVisible(false); this.raise('CloseUp'); },
        IsVisible: function () { return this.GetVisible(); },
        SetHeaderText: function (text) { var h = this.el && this.el.querySelector('.dx-popup-header'); if (h) h.firstChild.textContent = text; },
        SetContentUrl: function (url) { var f = this.el && this.el.querySelector('iframe'); if (!f) { f = document.createElement('iframe'); this.el.querySelector('.dx-popup-content').appendChild(f); } f.src = url; },
        PerformWindowCallback: function (window, argument) { this.PerformCallback(argument); },
        onCallback: function (result) { var c = this.el && this.el.querySelector('.dx-popup-content'); if (c) { c.innerHTML = result; runScripts(c); } }
    });
    type('PageControl', {
        init: function () {
            var self = this;
            if (!this.el) return;
            var buttons = this.el.querySelectorAll('.dx-tab');
            for (var i = 0; i < buttons.length; i++) buttons[i].addEventListener('click', function () { self.SetActiveTabIndex(parseInt(this.getAttribute('data-tab'), 10)); });
            this.SetActiveTabIndex(this.p.activeTab);
        },
        SetActiveTabIndex: function (index) {
            var pages = this.el.querySelectorAll(':scope > .dx-tab-page'), buttons = this.el.querySelectorAll('.dx-tab');
            for (var i = 0; i < pages.length; i++) pages[i].style.display = pages[i].getAttribute('data-tab') === String(index) ? '' : 'none';
            for (var j = 0; j < buttons.length; j++) buttons[j].className = buttons[j].getAttribute('data-tab') === String(index) ? 'dx-tab dx-tab-active' : 'dx-tab';
            var state = byId(this.p.id + '_T'); if (state) state.value = String(index);
            this.raise('ActiveTabChanged', { tab: { index: index } });
        },
        GetActiveTabIndex: function () { var state = byId(this.p.id + '_T'); return state ? parseInt(state.value, 10) : 0; }
    });
    type('GridView', {
        init: function () { this.bind(); },
        bind: function () {
            var self = this;
            if (!this.el) return;
            var headers = this.el.querySelectorAll('th[data-sort]');
            for (var i = 0; i < headers.length; i++) headers[i].addEventListener('click', function () { self.PerformCallbackCore('SORT|' + this.getAttribute('data-sort')); });
            var rows = this.el.querySelectorAll('tr[data-index]');
            for (var j = 0; j < rows.length; j++) rows[j].addEventListener('click', function () { self.SetFocusedRowIndex(parseInt(this.getAttribute('data-index'), 10)); });
            var dbl = this.events.RowDblClick;
            if (dbl) for (var k = 0; k < rows.length; k++) rows[k].addEventListener('dblclick', function () { self.raise('RowDblClick', { visibleIndex: parseInt(this.getAttribute('data-index'), 10) }); });
            var columns = this.el.querySelectorAll('.dx-grid-customization input');
            for (var c = 0; c < columns.length; c++) columns[c].addEventListener('change', function () { self.PerformCallbackCore('COLUMNMOVE|' + this.getAttribute('data-column')); });
            if (this.customizing) this.ShowCustomizationWindow();
        },
        customization: function () { return this.el.querySelector('.dx-grid-customization'); },
        ShowCustomizationWindow: function () { this.customizing = true; this.customization().style.display = ''; },
        HideCustomizationWindow: function () { this.customizing = false; this.customization().style.display = 'none'; this.raise('CustomizationWindowCloseUp'); },
        IsCustomizationWindowVisible: function () { return !!this.customizing; },
        GetVisibleRowsOnPage: function () { return this.el.querySelectorAll('tr[data-index]').length; },
        GetRowKey: function (index) { var row = this.el.querySelector('tr[data-index="' + index + '"]'); return row ? row.getAttribute('data-key') : null; },
        GetSelectedKeysOnPage: function () {
            var boxes = this.el.querySelectorAll('tr[data-key] input[type=checkbox]:checked'), keys = [];
            for (var i = 0; i < boxes.length; i++) keys.push(boxes[i].parentNode.parentNode.getAttribute('data-key'));
            return keys;
        },
        SetFocusedRowIndex: function (index) {
            var rows = this.el.querySelectorAll('tr[data-index]');
            for (var i = 0; i < rows.length; i++) rows[i].className = rows[i].getAttribute('data-index') === String(index) ? 'dx-focused' : '';
            var state = byId(this.p.state); if (state) state.value = String(index);
            this.raise('FocusedRowChanged');
        },
        GetFocusedRowIndex: function () { var state = byId(this.p.state); return state ? parseInt(state.value, 10) : -1; },
        PerformCallbackCore: Control.prototype.PerformCallback,
        PerformCallback: function (argument) { this.PerformCallbackCore('CUSTOMCALLBACK|' + (argument == null ? '' : argument)); },
        Refresh: function () { this.PerformCallback(''); },
        onCallback: function (result) { this.el.innerHTML = result; this.bind(); }
    });
    type('TreeList', {
        init: function () { this.bind(); },
        bind: function () {
            var self = this;
            if (!this.el) return;
            var rows = this.el.querySelectorAll('tr[data-key]');
            for (var i = 0; i < rows.length; i++) {
                rows[i].addEventListener('click', function (event) {
                    var key = this.getAttribute('data-key');
                    if (event.target.className === 'dx-expander' && event.target.tagName === 'BUTTON') {
                        var expand = event.target.getAttribute('data-expand') === '1';
                        self.PerformCallbackCore((expand ? 'EXPAND|' : 'COLLAPSE|') + key);
                        return;
                    }
                    self.SetFocusedNodeKey(key);
                });
                rows[i].addEventListener('dblclick', function () { self.raise('NodeDblClick', { nodeKey: this.getAttribute('data-key') }); });
            }
        },
        SetFocusedNodeKey: function (key) {
            var rows = this.el.querySelectorAll('tr[data-key]');
            for (var i = 0; i < rows.length; i++) rows[i].className = rows[i].getAttribute('data-key') === key ? 'dx-focused' : '';
            var state = byId(this.p.id + '_F'); if (state) state.value = key;
            this.raise('FocusedNodeChanged', { nodeKey: key });
        },
        GetFocusedNodeKey: function () { var state = byId(this.p.id + '_F'); return state ? state.value : ''; },
        ExpandNode: function (key) { this.PerformCallbackCore('EXPAND|' + key); },
        CollapseNode: function (key) { this.PerformCallbackCore('COLLAPSE|' + key); },
        PerformCallbackCore: Control.prototype.PerformCallback,
        PerformCustomCallback: function (argument) { this.PerformCallbackCore('CUSTOM|' + (argument == null ? '' : argument)); },
        PerformCallback: function (argument) { this.PerformCustomCallback(argument); },
        onCallback: function (result) { this.el.innerHTML = result; this.bind(); }
    });
    var Menu = type('Menu', {
        init: function () {
            var self = this;
            if (!this.el) return;
            var links = this.el.querySelectorAll('li > a');
            for (var i = 0; i < links.length; i++) links[i].addEventListener('click', function (event) {
                var name = this.parentNode.getAttribute('data-name');
                var e = self.raise('ItemClick', { item: self.GetItemByName(name), processOnServer: false });
                if (self.Hide) self.Hide();
                // An item with a link follows it; only one without posts back.
                if (!this.getAttribute('href')) {
                    event.preventDefault();
                    if (e.processOnServer && self.p.postBack) eval(self.p.postBack.replace('__ITEM__', name));
                }
            });
        },
        GetItemByName: function (name) {
            var li = this.el ? this.el.querySelector('li[data-name="' + name + '"]') : null;
            if (!li) return null;
            return {
                name: name,
                GetText: function () { return li.firstChild.textContent; },
                SetVisible: function (v) { li.style.display = v ? '' : 'none'; },
                SetEnabled: function (v) { li.firstChild.className = v ? '' : 'dx-disabled'; },
                SetNavigateUrl: function (url) { li.firstChild.setAttribute('href', url); }
            };
        }
    });
    type('PopupMenu', {
        init: function () {
            Menu.prototype.init.call(this);
            var self = this;
            document.addEventListener('click', function (event) { if (self.GetVisible() && !self.el.contains(event.target)) self.Hide(); }, true);
            var element = byId(this.p.popupElement);
            if (element) element.addEventListener('click', function (event) { event.preventDefault(); self.ShowAtElement(element); });
        },
        ShowAtPos: function (x, y) { this.el.style.position = 'absolute'; this.el.style.left = x + 'px'; this.el.style.top = y + 'px'; this.el.style.display = 'block'; this.raise('PopUp'); },
        ShowAtElement: function (element) { var r = element.getBoundingClientRect(); this.ShowAtPos(r.left + window.scrollX, r.bottom + window.scrollY); },
        Show: function () { this.el.style.display = 'block'; },
        Hide: function () { if (this.GetVisible()) { this.el.style.display = 'none'; this.raise('CloseUp'); } }
    }, Menu);
    type('HtmlEditor', {
        area: function () { return byId(this.p.area); },
        sync: function () { var a = this.area(), i = this.input(); if (a && i && a.isContentEditable) i.value = a.innerHTML; },
        GetHtml: function () { var a = this.area(); return a ? a.innerHTML : ''; },
        SetHtml: function (html) { var a = this.area(); if (a) a.innerHTML = html || ''; this.sync(); },
        GetText: function () { return this.GetHtml(); },
        SetText: function (text) { this.SetHtml(text); },
        GetValue: function () { return this.GetHtml(); },
        SetValue: function (v) { this.SetHtml(v); },
        SetEnabled: function (v) { var a = this.area(); if (a) a.contentEditable = v ? 'true' : 'false'; }
    });
    // A timer rendered again (in a callback panel's new content) replaces the one of the same control.
    var timers = {};
    type('Timer', {
        init: function () {
            var self = this;
            clearInterval(timers[this.p.id]);
            timers[this.p.id] = setInterval(function () { self.raise('Tick'); }, this.p.interval);
        }
    });
    type('Splitter', {});
    // The upload button posts the form with the file in the background, as the vendor's control does, so the page
    // stays as it is; the control's client event tells the page when the file is there.
    type('Upload', {
        init: function () {
            var self = this, button = this.el && this.el.querySelector('button');
            if (button) button.addEventListener('click', function (event) { event.preventDefault(); self.Upload(); });
        },
        Upload: function () {
            var self = this, form = document.forms[0], file = this.el.querySelector('input[type=file]');
            dx.syncAll();
            var request = new XMLHttpRequest();
            request.open('POST', form.action, true);
            request.onload = function () {
                if (request.status === 200) file.value = '';
                self.raise('FileUploadComplete', { isValid: request.status === 200 });
            };
            request.send(new FormData(form));
        }
    });
    type('Chart', {});

    dx.create = function (p) {
        var T = dx.types[p.type] || Control;
        var control = new T(p);
        dx.controls[p.id] = control;
        if (p.name) window[p.name] = control;
        control.init();
        if (!p.visible && control.el) control.el.style.display = 'none';
        var init = control.events.Init;
        if (init) { if (document.readyState === 'loading') document.addEventListener('DOMContentLoaded', function () { init(control, {}); }); else init(control, {}); }
        return control;
    };

    document.addEventListener('submit', function () { dx.syncAll(); }, true);
})();
