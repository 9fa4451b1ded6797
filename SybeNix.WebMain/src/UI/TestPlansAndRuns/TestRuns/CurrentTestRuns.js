// The test runs page: the finish links serialize their command with the Ajax library's serializer, which is JSON's.
var Sys = window.Sys || {};
Sys.Serialization = Sys.Serialization || { JavaScriptSerializer: { serialize: function (value) { return JSON.stringify(value); } } };
