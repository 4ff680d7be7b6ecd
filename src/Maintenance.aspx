<%@ Page Language="C#" %>
<!DOCTYPE html>
<html>
<head><title>Maintenance</title></head>
<body><h2>The reports are under maintenance. Please try again later.</h2></body>
</html>
