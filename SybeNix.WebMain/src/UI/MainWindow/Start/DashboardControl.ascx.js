// The page's own client code: its controls' client objects (Scripts/dx.js) do the work; nothing more is needed here.
