<%@ Page Language="C#" AutoEventWireup="true" Inherits="pay" %>
