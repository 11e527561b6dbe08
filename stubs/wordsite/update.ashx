<%@ WebHandler Language="C#" Class="UpdateHandler" %>
