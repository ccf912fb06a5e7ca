<%@ Page Language="C#" %>
<script runat="server">
    const int itemCount = 45, perPage = 10;
    int pageNo = 1;

    protected void Page_Load(object sender, EventArgs e)
    {
        _m._WebPage.Minify();
        if (!int.TryParse(Request.QueryString["page"], out pageNo) || pageNo < 1)
            pageNo = 1;
    }
</script>
<!DOCTYPE html>
<html>
<head>
    <%= _m._WebPage.GetSeoContent("list", "page " + pageNo, "page " + pageNo, "page " + pageNo) %>
    <%= _m._WebPage.GetSeoLink("default.aspx", pageNo, _m._Strings.TotalPageCount(itemCount, perPage)) %>
</head>
<body>
    <h1>Items <%= _m._Strings.pagingSummary(itemCount, perPage, pageNo) %></h1>
    <p>
    <% foreach (string link in _m._Strings.PagingLinksAll(itemCount, perPage, pageNo, 3)) { string[] part = link.Split(':'); %>
        <a href="default.aspx?page=<%= part[1] %>"><%= part[0] == "middle" ? part[1] : part[0] %></a>
    <% } %>
    </p>
</body>
</html>
