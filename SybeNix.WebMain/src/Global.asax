<%@ Application Language="C#" Inherits="SybeNix.WebMain.Global" %>
