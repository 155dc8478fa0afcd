// Client script of the FrmApply_Apply pages: a window (an iframe in an overlay), the review post and pager of
// the list, and the outlay code list and detail line pick of the application page.
var MyLibraryJs = {
    JqPluginExt: {
        fnKendoWindowOpen: function (url) {
            var win = document.createElement('div');
            win.id = 'kendoWindow';
            win.style.cssText = 'position:fixed;left:0;top:0;right:0;bottom:0;background:rgba(0,0,0,.4)';
            win.innerHTML = '<iframe src="' + url + '" style="position:absolute;left:3%;top:3%;width:94%;height:94%;border:0;background:#fff"></iframe>';
            document.body.appendChild(win);
        },
        fnKendoWindowClose: function () {
            var win = document.getElementById('kendoWindow');
            if (win) win.parentNode.removeChild(win);
        }
    },

    post: function (url, data, done) {
        var xhr = new XMLHttpRequest();
        xhr.open('POST', url);
        xhr.setRequestHeader('Content-Type', 'application/x-www-form-urlencoded');
        xhr.onload = function () { done(xhr.responseText ? JSON.parse(xhr.responseText) : {}); };
        xhr.send(data);
    },

    // 每列的 title 為「年度_編號」，送出可勾選列的審核勾選
    setPass: function (gridId) {
        var list = [], rows = document.getElementById(gridId).rows;
        for (var i = 0; i < rows.length; i++) {
            var key = rows[i].title.split('_'), chk = rows[i].querySelector('input[type=checkbox]');
            if (chk && !chk.disabled) list.push({ Year: key[0], ApplyNo: key[1], IsCheck: String(chk.checked) });
        }
        MyLibraryJs.post('AJAXsetPass.ashx', 'Array=' + encodeURIComponent(JSON.stringify(list)), function (result) {
            alert(result.msg);
            location.href = location.href + '&WIN=0';
        });
    },

    pager: function (id) {
        var panel = document.getElementById(id), html = '';
        var index = +panel.getAttribute('PageIndex'), size = +panel.getAttribute('PageSize'), count = +panel.getAttribute('ItemsCount');
        var query = location.search.substring(1).split('&').filter(function (s) { return s && !/^(pageIndex|selectedIndex|WIN)=/i.test(s); });
        for (var i = 0; i < Math.ceil(count / size); i++)
            html += i == index ? ' <b>' + (i + 1) + '</b>' : ' <a href="?' + query.concat('pageIndex=' + i).join('&') + '">' + (i + 1) + '</a>';
        panel.innerHTML = '共 ' + count + ' 筆' + html;
    },

    loadOutlay: function (ddlId, year) {
        MyLibraryJs.post('AJAXoulApply.ashx', 'q=3&tsbYear=' + year, function (result) {
            var ddl = document.getElementById(ddlId);
            (result.codOutlayCodeItem || []).forEach(function (item) { ddl.add(new Option(item.IText, item.IValue)); });
        });
    },

    // 點選明細，將其值帶入編輯欄位
    pickLine: function (link) {
        var line = JSON.parse(link.getAttribute('data-line'));
        var fields = { txtEtsbApplySeq: 'tsbApplySeq', ddltsbPlanCode: 'tsbPlanCode', ddlcodBgtOrigin: 'tsbBgtSourceCode',
            ddlcodAccKindName: 'tsbAccKind', ddlcodDepartName: 'tsbBgtDepCode', ddlcodBiz: 'tsbBizCode', ddloulOutlayCode: 'tsbOutlayCode',
            txtEtsbMoney: 'tsbMoney', txtEtsbMoney1: 'tsbMoney1', txtEtsbBgtDepCode: 'tsbMemOfLegislative' };
        for (var id in fields) document.getElementById(id).value = line[fields[id]] == null ? '' : line[fields[id]];
        return false;
    }
};
