<%@ Page Language="C#" AutoEventWireup="true" Inherits="CallCounter" %>
