#!/usr/bin/env python3
"""Front of the Pervasive PSQL stand-in: listens where the product's ODBC connection goes (127.0.0.1:5432), passes the
PostgreSQL wire protocol through to the stand-in cluster (127.0.0.1:5439), and rewrites the few Pervasive statements
PostgreSQL cannot parse (Query and Parse messages): drops `SET OWNER = '...';`, turns `SELECT TOP n ...` into
`SELECT ... LIMIT n` and replaces select-list aliases used in a WHERE by their expressions."""
import asyncio, re, struct, sys

LISTEN, TARGET = ('127.0.0.1', int(sys.argv[1]) if len(sys.argv) > 1 else 5432), ('127.0.0.1', 5439)
WORD = re.compile(r"'(?:[^']|'')*'|\w+|\S", re.S)


def depth_scan(sql, start):
    """Yields (position, token) of the tokens at parenthesis depth 0 from start, until the scope closes."""
    depth = 0
    for m in WORD.finditer(sql, start):
        t = m.group()
        if t == '(':
            depth += 1
        elif t == ')':
            if depth == 0:
                return
            depth -= 1
        elif depth == 0:
            yield m.start(), t


def top_to_limit(sql):
    m = re.search(r'\bSELECT\s+TOP\s+(\d+)\s+', sql, re.I)
    if not m:
        return sql
    sql = sql[:m.start()] + 'SELECT ' + sql[m.end():]
    end = m.start() + 7
    for pos, t in depth_scan(sql, end):
        end = pos + len(t)
    end = len(sql) if end == m.start() + 7 else end
    return top_to_limit(sql[:end] + ' LIMIT ' + m.group(1) + sql[end:])


def aliases_in_where(sql):
    tokens = list(depth_scan(sql, 0))
    words = [t.upper() for _, t in tokens]
    if 'SELECT' not in words or 'FROM' not in words or 'WHERE' not in words:
        return sql
    s, f, w = words.index('SELECT'), words.index('FROM'), words.index('WHERE')
    items, begin = [], tokens[s][0] + 6
    for pos, t in tokens[s + 1:f + 1]:
        if t in (',', ) or pos == tokens[f][0]:
            items.append(sql[begin:pos].strip())
            begin = pos + 1
    alias = {}
    for item in items:
        a = re.match(r'(?s)(.*\S)\s+(?:AS\s+)?([A-Za-z_]\w*)$', item)
        if a and not re.search(r'[-+*/=<>,.]$|\bAS$', a.group(1), re.I):
            alias[a.group(2).lower()] = a.group(1)
    end = next((p for p, t in tokens[w:] if t.upper() in ('ORDER', 'GROUP')), len(sql))
    where = re.sub(r"'(?:[^']|'')*'|(?<![.\w])[A-Za-z_]\w*",
                   lambda x: '(' + alias[x.group().lower()] + ')' if x.group().lower() in alias else x.group(),
                   sql[tokens[w][0]:end])
    return sql[:tokens[w][0]] + where + sql[end:]


def rewrite(sql):
    new = re.sub(r"\bSET\s+OWNER\s*=\s*'[^']*'\s*;", '', sql, flags=re.I)
    new = top_to_limit(new)
    if new != sql:
        new = aliases_in_where(new)
    return new


async def pipe(reader, writer):
    try:
        while data := await reader.read(65536):
            writer.write(data)
            await writer.drain()
    finally:
        writer.close()


async def client(creader, cwriter):
    sreader, swriter = await asyncio.open_connection(*TARGET)
    try:
        while True:
            n = struct.unpack('!I', await creader.readexactly(4))[0]
            body = await creader.readexactly(n - 4)
            if struct.unpack('!I', body[:4])[0] in (80877103, 80877104):  # SSL / GSS request: refused, go on in plain text
                cwriter.write(b'N')
                continue
            swriter.write(struct.pack('!I', n) + body)
            break
        asyncio.ensure_future(pipe(sreader, cwriter))
        while True:
            kind = await creader.readexactly(1)
            body = await creader.readexactly(struct.unpack('!I', await creader.readexactly(4))[0] - 4)
            if kind == b'Q':
                body = rewrite(body[:-1].decode('utf-8', 'surrogateescape')).encode('utf-8', 'surrogateescape') + b'\0'
            elif kind == b'P':
                name, sql, rest = body.split(b'\0', 2)
                body = name + b'\0' + rewrite(sql.decode('utf-8', 'surrogateescape')).encode('utf-8', 'surrogateescape') + b'\0' + rest
            swriter.write(kind + struct.pack('!I', len(body) + 4) + body)
            await swriter.drain()
    except (asyncio.IncompleteReadError, ConnectionError):
        pass
    finally:
        swriter.close()
        cwriter.close()


async def main():
    server = await asyncio.start_server(client, *LISTEN)
    async with server:
        await server.serve_forever()

if __name__ == '__main__':
    asyncio.run(main())
