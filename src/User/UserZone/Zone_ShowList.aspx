<%@ Page Language="C#" AutoEventWireup="true" Inherits="Zone_ShowList" %>
