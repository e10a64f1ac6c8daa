<%@ Control Language="c#" AutoEventWireup="false" Inherits="SharePointWorkflowServices.UserControls.ProcessUserView" %>
