// Stands in for the cloud backup table's service (DynamoDB, which DDBHelper speaks to): starts dynalite, a working
// DynamoDB server from npm (pinned in package.json), in memory on 127.0.0.1, at the port of DDB_ENDPOINT (else 4567),
// and creates the table that GameController.StoreSaveState names (hash key userId, of type S). Runs until stopped.
const fs = require('fs'), path = require('path'), http = require('http')
const dynalite = require('dynalite')

const port = Number(new URL(process.env.DDB_ENDPOINT || 'http://127.0.0.1:4567/').port)
const source = fs.readFileSync(path.join(__dirname, '..', '..', 'src', 'GameController.cs'), 'utf8')
const table = /\\"TableName\\": \\"(\w+)\\"/.exec(source)[1]
const create = JSON.stringify({
  TableName: table,
  AttributeDefinitions: [{ AttributeName: 'userId', AttributeType: 'S' }],
  KeySchema: [{ AttributeName: 'userId', KeyType: 'HASH' }],
  BillingMode: 'PAY_PER_REQUEST',
})

const server = dynalite({ createTableMs: 0 }).listen(port, '127.0.0.1', () => {
  // dynalite checks that a request is signed, not the signature itself
  const request = http.request({
    host: '127.0.0.1', port, method: 'POST', headers: {
      'Content-Type': 'application/x-amz-json-1.0', 'X-Amz-Target': 'DynamoDB_20120810.CreateTable', 'X-Amz-Date': '20000101T000000Z',
      Authorization: 'AWS4-HMAC-SHA256 Credential=local/20000101/local/dynamodb/aws4_request, SignedHeaders=host, Signature=0',
    },
  }, response => {
    let body = ''
    response.on('data', d => body += d).on('end', () => {
      if (response.statusCode != 200) { console.error('table not created: ' + body); server.close(); process.exitCode = 1; return }
      console.log('DynamoDB (dynalite) at http://127.0.0.1:' + port + '/, table created, key userId (S)')
    })
  })
  request.end(create)
})
