// The provider setup page (/admin/ai/setup): a chosen template sets the name, base address, data zone, secret source and
// API of the form; "Find the provider's models" posts the form to /admin/ai/setup/discover and lists the models it
// answers with, the recommended one taken into the model field.
(function () {
    'use strict';

    const form = document.querySelector('form[action$="/admin/ai/setup"]');
    if (!form) return;
    const models = document.getElementById('ai-setup-models');
    const message = document.getElementById('ai-setup-discovery');
    const field = name => form.elements.namedItem(name);

    function applyTemplate() {
        const option = field('TemplateKey').selectedOptions[0];
        if (!option) return;
        // A template without a base address empties the field: the address is then entered.
        field('DisplayName').value = option.dataset.displayName || '';
        field('BaseUrl').value = option.dataset.baseUrl || '';
        [['DataZone', 'dataZone'], ['SecretSourceKind', 'secretSourceKind'], ['OpenAiApiMode', 'openAiApiMode']].forEach(([name, key]) => {
            if (option.dataset[key]) field(name).value = option.dataset[key];
        });
    }

    function showModels(result) {
        models.replaceChildren(...result.models.map(model => {
            const text = model.DisplayName && model.DisplayName !== model.ModelId ? `${model.DisplayName} (${model.ModelId})` : model.ModelId;
            return new Option(text, model.ModelId);
        }));
        const chosen = result.RecommendedModelId || (result.models[0] && result.models[0].ModelId) || '';
        models.value = chosen;
        field('ModelId').value = chosen;
        message.textContent = result.models.length ? '' : 'The provider lists no models.';
    }

    async function discover(event) {
        event.preventDefault();
        const data = new FormData(form);
        data.set('ExternalEgressConsent', form.querySelector('input[type=checkbox][name=EnableExternalEgress]').checked ? 'true' : 'false');
        message.textContent = '';
        try {
            const response = await fetch(event.currentTarget.formAction, { method: 'POST', body: data, credentials: 'same-origin' });
            const result = await response.json().catch(() => ({ message: response.statusText }));
            if (!response.ok) throw new Error(result.message || response.statusText);
            showModels(result);
        } catch (error) {
            message.textContent = error.message;
        }
    }

    field('TemplateKey').addEventListener('change', applyTemplate);
    models.addEventListener('change', () => { field('ModelId').value = models.value; });
    document.getElementById('ai-setup-discover').addEventListener('click', discover);
})();
