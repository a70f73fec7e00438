<%@ Application Inherits="BackEnd.Example.ExampleApplication" Language="C#" %>
