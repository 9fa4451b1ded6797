// The tree's rows: hovering marks a row, a click on the edit cell opens the node's menu.
function OnNodeHover(rowId, nodeKey) { var row = document.getElementById(rowId); if (row) row.classList.add('dx-hover'); }
function OnCancelNodeHover(rowId, nodeKey) { var row = document.getElementById(rowId); if (row) row.classList.remove('dx-hover'); }
function OnCancelCellHover(cell, nodeKey, type) { }
function OnCellClick(cell, nodeKey, type, id, userActions) { treeMenus.show(cell, type, JSON.parse(userActions || '{}')); return false; }
