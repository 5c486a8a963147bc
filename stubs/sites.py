"""Stand-in for the sites SSQ_TB reads, which can't be reached here: pachong.org's proxy list,
Taobao's listing pages and listings, 360's and cpbao's listings, and the server of QZ's weights list.

    python3 stubs/sites.py DATA PORT

Listens on 127.0.0.1:PORT and answers requests in proxy form (an absolute URL) and plain ones.
Every page is rendered from the JSON file DATA in the form that SSQ_TB's own parsers read.
"""
import json
import sys
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from urllib.parse import parse_qs, urlsplit
from xml.sax.saxutils import escape

PAD = "\n" + " " * 300 + "\n"  # room that the parsers read past the last field


def pages(items, size):
    return [items[i:i + size] for i in range(0, len(items), size)] or [[]]


def proxy_list(data):
    rows = "".join(' <td class="tcenter">&nbsp;%-10d</td><td>%s</td><td>%s</td></tr>\n<tr>'
                   % (n + 1, ip, port) for n, (ip, port) in enumerate(data.get("proxies", [])))
    return "<table><tr>" + rows + "</tr></table>\n" + PAD


def taobao_lists(data, query, size, with_ids):
    ids = [i for i, l in data.get("TaoBao", {}).items() if l.get("issue") == query.get("issue")]
    if not with_ids:
        return '{"totalPage":%d,"rows":[]}' % -(-len(ids) // size) + PAD
    page = pages(ids, size)[int(query.get("page", "1")) - 1]
    return "".join('<a href="united_detail_szc.htm?united_id=%s">%s</a>\n' % (i, i) for i in page) + PAD


def taobao_listing(united_id):
    link = "united_order_detail_szc.htm?tb_united_id=%s&lottery_type=P5" % united_id
    # the detail link, then exactly 30 characters, then 查看选号方案
    return '<p>united_id=%s</p>\n<a href="%s"%s>查看选号方案</a>\n' % (united_id, link, " " * 28) + PAD


def taobao_detail(listing, page, size):
    bets = pages(listing["bets"], size)
    rows = "".join("<li>%s %s <span>%5d倍    </span></li>\n" % tuple(bet) for bet in bets[page - 1])
    return ' <span class="page-info">%d/%d</span>\n<p>倍投</p>\n<ul>\n%s</ul>\n' % (page, len(bets), rows) + PAD


def page_360(listing, page, size):
    bets = pages(listing["bets"], size)
    rows = ""
    for kind, number in bets[page - 1]:
        count = 1
        for field in number.split(","):
            count *= len(field)
        rows += "<tr><td>%s</td><td>%s</td><td>%d注/%d倍</td></tr>" % (kind, number, count, listing["multiple"])
    html = json.dumps("<table>%s</table>" % rows + PAD).replace("/", "\\/")
    return '{"PageCount":"%d","Html":%s}' % (len(bets), html)


def page_cpbao(listing):
    ball = '<i class="gray_Ball">%s</i>'
    lines = "".join("|".join("".join(ball % d for d in f) for f in bet.split("|")) + "<br/>" for bet in listing["bets"])
    return ('<ul><li class="li3">发起人</li><li class="li3">%s倍</li></ul>\n<div>投注信息：%s</div>\n'
            % (listing["multiple"], lines) + PAD)


def weights(table):
    columns = "".join('<xs:element name="%s" type="xs:string" minOccurs="0" />' % c for c in table["columns"])
    rows = "".join('<qz diffgr:id="qz%d" msdata:rowOrder="%d">%s</qz>'
                   % (n + 1, n, "".join("<%s>%s</%s>" % (c, escape(v), c) for c, v in zip(table["columns"], row)))
                   for n, row in enumerate(table["rows"]))
    ms = 'xmlns:msdata="urn:schemas-microsoft-com:xml-msdata"'
    return ('<?xml version="1.0" encoding="utf-8"?>\n<DataTable><xs:schema id="NewDataSet" xmlns="" '
            'xmlns:xs="http://www.w3.org/2001/XMLSchema" %s><xs:element name="NewDataSet" msdata:IsDataSet="true" '
            'msdata:MainDataTable="qz" msdata:UseCurrentLocale="true"><xs:complexType><xs:choice minOccurs="0" '
            'maxOccurs="unbounded"><xs:element name="qz"><xs:complexType><xs:sequence>%s</xs:sequence>'
            '</xs:complexType></xs:element></xs:choice></xs:complexType></xs:element></xs:schema>'
            '<diffgr:diffgram %s xmlns:diffgr="urn:schemas-microsoft-com:xml-diffgram-v1"><DocumentElement>%s'
            '</DocumentElement></diffgr:diffgram></DataTable>\n' % (ms, columns, ms, rows))


class Handler(BaseHTTPRequestHandler):
    def do_GET(self):
        url = urlsplit(self.path)
        host = url.hostname or self.headers.get("Host", "").split(":")[0]
        query = {k: v[0] for k, v in parse_qs(url.query).items()}
        data = self.server.data
        size = data.get("pageSize", 10)
        path = url.path
        listing = None
        if host == "www.cpbao.com" and path != "/":
            listing = data.get("CaiPiaoBao", {}).get(path[1:])
            body = listing and (lambda: page_cpbao(listing))
        elif path == "/":
            body = lambda: proxy_list(data)
        elif path == "/lottery/ajax/get_united_list.htm":
            listing = data.get("TaoBaoIssues", {}).get(query.get("issue"))
            body = lambda: taobao_lists(data, query, size, False)
        elif path == "/lottery/ajax/get_united_list_for_mysql.htm":
            listing = data.get("TaoBaoIssues", {}).get(query.get("issue"))
            body = lambda: taobao_lists(data, query, size, True)
        elif path == "/lottery/order/united_detail_szc.htm":
            listing = data.get("TaoBao", {}).get(query.get("united_id"))
            body = listing and (lambda: taobao_listing(query["united_id"]))
        elif path == "/lottery/order/united_order_detail_szc.htm":
            listing = data.get("TaoBao", {}).get(query.get("tb_united_id"))
            body = listing and (lambda: taobao_detail(listing, int(query.get("page", "1")), size))
        elif path == "/proj/xcodebypage":
            listing = data.get("360", {}).get(query.get("ProjID"))
            body = listing and (lambda: page_360(listing, int(query.get("CurPage", "1")), size))
        elif path.endswith("qz.xml") and "qz" in data:
            body = lambda: weights(data["qz"])
        else:
            body = None
        status = (listing or {}).get("status", 200) if body else 404
        text = (body() if status == 200 else "error %d\n" % status).encode("utf-8")
        self.send_response(status)
        self.send_header("Content-Type", "text/%s; charset=utf-8" % ("xml" if path.endswith(".xml") else "html"))
        self.send_header("Content-Length", str(len(text)))
        self.end_headers()
        self.wfile.write(text)


if __name__ == "__main__":
    with open(sys.argv[1], encoding="utf-8") as f:
        server_data = json.load(f)
    server = ThreadingHTTPServer(("127.0.0.1", int(sys.argv[2])), Handler)
    server.data = server_data
    print("listening on 127.0.0.1:%s" % sys.argv[2], flush=True)
    server.serve_forever()
