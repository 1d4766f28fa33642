<%@ Page Language="C#" AutoEventWireup="true" Inherits="downfile" %>
