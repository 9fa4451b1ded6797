<%@ Control Language="C#" AutoEventWireup="true" Inherits="SybeNix.WebMain.ViewSwitcher" %>

