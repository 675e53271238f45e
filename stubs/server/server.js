// Stand-in for the BravaFen server, which cannot be had here: the device REST calls under /v1, the
// socket.io link, and what the server's dashboard does, as plain endpoints. State is kept in memory
// and every answer is computed from what was sent. Binds 127.0.0.1, port from PORT (0: any free one).
const http = require('http');
const crypto = require('crypto');
const { Server } = require('socket.io');

const SOCKET_EVENT = 'CBMS_SOCKET_MSG';
const STATUS_TIMEOUT_MS = 5000;

const devices = new Map(); // device id -> { email, deviceName, registered, tokens, statuses, results }
const deviceOfToken = new Map();
const socketOfDevice = new Map();
const statusWaiters = new Map(); // device id -> callbacks waiting for the next DEVICE_STATUS

function send(res, status, body) {
  res.writeHead(status, { 'Content-Type': 'application/json' });
  res.end(JSON.stringify(body));
}

function page(res, title) {
  res.writeHead(200, { 'Content-Type': 'text/html' });
  res.end(`<!DOCTYPE html><html><head><title>${title}</title></head><body><h1>${title}</h1></body></html>`);
}

function readJson(req) {
  return new Promise((resolve) => {
    let text = '';
    req.on('data', (chunk) => { text += chunk; });
    req.on('end', () => {
      try {
        resolve(JSON.parse(text || '{}'));
      } catch (e) {
        resolve({});
      }
    });
  });
}

function askStatus(deviceId, res) {
  const socket = socketOfDevice.get(deviceId);
  if (!socket) {
    return send(res, 404, { error: 'device not connected' });
  }
  const waiters = statusWaiters.get(deviceId) || [];
  statusWaiters.set(deviceId, waiters);
  const timer = setTimeout(() => {
    waiters.splice(waiters.indexOf(answer), 1);
    send(res, 504, { error: 'device did not answer' });
  }, STATUS_TIMEOUT_MS);
  function answer(status) {
    clearTimeout(timer);
    send(res, 200, status);
  }
  waiters.push(answer);
  socket.emit(SOCKET_EVENT, { type: 'GET_DEVICE_STATUS' });
}

async function route(req, res) {
  const url = new URL(req.url, 'http://127.0.0.1');
  const deviceId = url.searchParams.get('deviceId');
  const device = devices.get(deviceId);
  switch (`${req.method} ${url.pathname}`) {
    case 'GET /v1/device/isExist': {
      const known = devices.get(url.searchParams.get('id'));
      return send(res, 200, {
        data: {
          deviceExist: Boolean(known && known.registered),
          deviceId: url.searchParams.get('id'),
          deviceName: known ? known.deviceName : null,
        },
      });
    }
    case 'POST /v1/device/register': {
      const body = await readJson(req);
      if (!body.email || !body.deviceId || !body.deviceName) {
        return send(res, 400, { error: 'email, deviceId and deviceName are required' });
      }
      const known = devices.get(body.deviceId) || { tokens: [], statuses: [], results: [] };
      devices.set(body.deviceId, { ...known, email: body.email, deviceName: body.deviceName, registered: true });
      return send(res, 200, { deviceId: body.deviceId });
    }
    case 'GET /v1/socket/generateToken': {
      if (!device || !device.registered) {
        return send(res, 404, { error: 'unknown device' });
      }
      const token = crypto.randomUUID();
      device.tokens.push(token);
      deviceOfToken.set(token, deviceId);
      return send(res, 200, { token });
    }
    case 'POST /v1/analysis/save': {
      const body = await readJson(req);
      const target = devices.get(body.deviceId);
      if (!target) {
        return send(res, 400, { error: 'unknown device' });
      }
      target.results.push({ type: body.type, value: body.value, timestamp: body.timestamp });
      return send(res, 200, { saved: true });
    }
    // What the dashboard does.
    case 'GET /dashboard/device':
      return device ? send(res, 200, device) : send(res, 404, { error: 'unknown device' });
    case 'GET /dashboard/device-status':
      return askStatus(deviceId, res);
    case 'POST /dashboard/registration': {
      if (!device) {
        return send(res, 404, { error: 'unknown device' });
      }
      device.registered = url.searchParams.get('registered') === 'true';
      const socket = socketOfDevice.get(deviceId);
      if (socket) {
        socket.emit(SOCKET_EVENT, { type: 'DEVICE_REGISTRATION', data: { registered: device.registered } });
      }
      return send(res, 200, { registered: device.registered, sent: Boolean(socket) });
    }
    case 'GET /dashboard/results':
      return device ? send(res, 200, device.results) : send(res, 404, { error: 'unknown device' });
    case 'GET /analytics':
      return page(res, 'BravaFen analytics');
    case 'GET /help':
      return page(res, 'BravaFen help');
    default:
      return send(res, 404, { error: 'not found' });
  }
}

const server = http.createServer((req, res) => {
  route(req, res).catch((e) => send(res, 500, { error: e.message }));
});

const io = new Server(server);
io.use((socket, next) => {
  const deviceId = deviceOfToken.get(socket.handshake.query.token);
  if (!deviceId) {
    return next(new Error('unknown token'));
  }
  socket.data.deviceId = deviceId;
  return next();
});
io.on('connection', (socket) => {
  const { deviceId } = socket.data;
  socketOfDevice.set(deviceId, socket);
  socket.on('message', (message) => {
    if (message && message.type === 'DEVICE_STATUS') {
      devices.get(deviceId).statuses.push(message);
      (statusWaiters.get(deviceId) || []).splice(0).forEach((answer) => answer(message));
    }
  });
  socket.on('disconnect', () => {
    if (socketOfDevice.get(deviceId) === socket) {
      socketOfDevice.delete(deviceId);
    }
  });
});

server.listen(Number(process.env.PORT || 3000), '127.0.0.1', () => {
  console.log(`BravaFen server stand-in listening on http://127.0.0.1:${server.address().port}`);
});
