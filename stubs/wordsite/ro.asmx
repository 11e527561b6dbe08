<%@ WebService Class="Service" %>
