<%@ Page Language="C#" AutoEventWireup="true" Inherits="SetBid" %>
