// Stand-in for CouchDB 1.x (Integra 014/031): pouchdb-server 4.2.0's express-pouchdb over in-memory PouchDB,
// behind a front that folds repeated '/' in the path and drops the trailing '/' of '/{db}/', which CouchDB accepts
// and 014's CouchDBContext sends. Usage: node server.js [port] (default 5984, on 127.0.0.1).
'use strict';
var express = require('express');
var PouchDB = require('pouchdb-core')
  .plugin(require('pouchdb-adapter-http'))
  .plugin(require('pouchdb-replication'))
  .plugin(require('pouchdb-mapreduce'))
  .plugin(require('pouchdb-adapter-memory'))
  .defaults({ adapter: 'memory' });

var port = Number(process.argv[2] || 5984);
var app = express();

app.use(function (req, res, next) {
  var q = req.url.indexOf('?');
  var path = q < 0 ? req.url : req.url.slice(0, q);
  var query = q < 0 ? '' : req.url.slice(q);
  path = path.replace(/\/{2,}/g, '/');
  if (/^\/[^/_][^/]*\/$/.test(path)) path = path.slice(0, -1);
  req.url = req.originalUrl = path + query;
  next();
});
app.use(require('express-pouchdb')(PouchDB, { inMemoryConfig: true, mode: 'fullCouchDB', logPath: '/dev/null' }));

app.listen(port, '127.0.0.1', function () {
  console.log('CouchDB stand-in listening on http://127.0.0.1:' + port + '/');
});
