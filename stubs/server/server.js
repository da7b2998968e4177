// Stand-in for the game's servers: the HTTP API and the socket.io game server, on 127.0.0.1
// (PORT, default 3003). Accounts, tokens, balances, daily wheel and gift times, purchases and
// matches live in memory. Every reply is shaped as the client reads it.
//
// HTTP (POST, form fields unless said):
//   /                acao=iniciar (token, idUsuario) | cadastrar (nome, email, senha, senha2) |
//                    login (email, senha) -> {token, nome, idUsuario, saldo} or {erro: code}
//   /listarIap       (key, codigoJogo) -> [{id, n, b, t}], the last one the VIP wheel's spin
//   /iapUnity        JSON: the store receipt with idUsuario, codigoJogo -> {saldo} | {noa: "sim"} | {erro, mens}
//   /rank            JSON (idUsuario, nome, key, codigoJogo, tipoRank, tipoPartida) -> [{idUsuario, nome, pontos}]
//   /presente        (idUsuario, codigoJogo) -> seconds until the gift, "ok", or "erro"
//   /roletaGratis    (idUsuario, codigoJogo) -> "ok" or the seconds until the next free spin
//   /receber         (idUsuario, codigoJogo, valor, tipo: normal | vip | presente) -> {saldo} or {erro}
//   /c/mudar_foto.php?token=..  the JPEG as the body -> "ok"
//   /c/registrar_erro.php       -> "ok"
//   GET /me/friends?access_token=fb:NAME -> {data: [{id, name}]}, the other sign-in accounts
//   GET any other path: a photo (a blank placeholder unless the player uploaded one)
// Socket events, client -> server (server -> client):
//   login (fbToken | token, push, versao, codigoVersao)    -> logado (facebook, nome, id, 0, saldo, pontos, foto)
//   loginToken (id, token, push, versao, codigoVersao)     -> logado, or erroApi ("login", mensagem)
//                                                             alerta (tipo, ok, cancelar, titulo, texto, link, foto, reset)
//                                                             when codigoVersao is below VERSAO_MINIMA
//   saldo                                                  -> saldo (saldo)
//   entrarPartida (regra, jogadores, aposta)               -> semsaldo (saldo, aposta) | aj ([jogador, jogador]);
//                                                             then comecar ([jogadores], regra, idPartida, comeca, bot)
//                                                             with another player waiting, else with a bot after BOT_WAIT s
//   m (r1, c1, r2, c2, tick, numero)                       -> m (numero, "r1,c1,r2,c2", tick + 1) to the other player
//   mv (tick)                                              -> mv (vez, tick + 1) to both
//   vit (perdedor, tick) | timeout (tick) | abandonarPartida -> fim (vencedor, pontos, aposta) to both
//   st / vt                                                -> (none while away) / volte ("jogo" | "perfil", [ticks as
//                                                             JSON strings], segundos + 1, numero, regra, [jogadores], bot)
//   dis (idFacebook, nome, 1, aposta)                      -> rdis (1, id, nome, 1, "", aposta) | rdis (0, id, nome, 1, "saldo" | "indisponivel")
//   desafio (regra, jogadores, aposta, id, nome, jogo, msg) -> jdes (idDesafio, segundos, regra, jogadores, aposta, desafiante, desafiado) to both
//   respdes (idDesafio, resposta 1 | 2)                    -> respdes (idDesafio, jogadores, idPartida, resposta) to both; 1 starts the match
//   cancelarDesafio (idDesafio)                            -> dcan to both; also when no answer comes in time
//   fsair                                                  -> leaves the match
const http = require('http');
const crypto = require('crypto');
const { Server } = require('socket.io');

const PORT = +(process.env.PORT || 3003);
const BOT_WAIT = +(process.env.BOT_WAIT || 3);
const DIA = 24 * 3600;
const TEMPO_JOGADA = 60;
const TEMPO_DESAFIO = +(process.env.TEMPO_DESAFIO || 30);
const PRODUTOS = [
  { id: 'moedas1000', n: '1000 moedas', b: '', t: 'moedas', moedas: 1000 },
  { id: 'moedas5000', n: '5000 moedas', b: '+10%', t: 'moedas', moedas: 5000 },
  { id: 'semanuncios', n: 'Sem anúncios', b: '', t: 'noa' },
  { id: 'roletavip', n: 'Roleta VIP', b: '', t: 'roleta' },
];
// A blank 1x1 PNG: the photo of anyone who has none.
const SEM_FOTO = Buffer.from('iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mP8z8DwHwAFBQIAX8jx0gAAAABJRU5ErkJggg==', 'base64');

const contas = new Map();      // id -> conta
const fotos = new Map();       // id -> jpeg
const recibos = new Set();
const agora = () => Date.now() / 1000;

function novaConta(nome, email, senha, facebook) {
  const conta = { id: crypto.randomUUID(), nome, email, senha, facebook: facebook || '', token: crypto.randomBytes(24).toString('hex'),
    saldo: 1000, pontos: 0, presente: agora() + +(process.env.TEMPO_PRESENTE || 0), roleta: 0, vip: 0, socket: null };
  contas.set(conta.id, conta);
  return conta;
}
const porToken = (token) => [...contas.values()].find((c) => c.token === token);
const porFacebook = (id) => [...contas.values()].find((c) => c.facebook === id);
const dados = (c) => ({ token: c.token, nome: c.nome, idUsuario: c.id, saldo: c.saldo });
const facebookId = (nome) => crypto.createHash('md5').update(nome).digest('hex').slice(0, 15);

function api(campos) {
  const conta = contas.get(campos.idUsuario);
  switch (campos.acao) {
    case 'iniciar':
      return conta && conta.token === campos.token ? dados(conta) : { erro: 'tokenInvalido' };
    case 'cadastrar': {
      const { nome = '', email = '', senha = '', senha2 = '' } = campos;
      if (nome.trim().length === 0) return { erro: 'nomeInvalido' };
      if (!/^[^@\s]+@[^@\s]+$/.test(email)) return { erro: 'emailInvalido' };
      if ([...contas.values()].some((c) => c.email === email)) return { erro: 'emailJaCadastrado' };
      if (senha.length < 4) return { erro: 'senhaCurta' };
      if (senha !== senha2) return { erro: 'senhasDiferentes' };
      return dados(novaConta(nome.trim(), email, senha));
    }
    case 'login': {
      const c = [...contas.values()].find((x) => x.email === campos.email && x.senha === campos.senha && x.email);
      return c ? dados(c) : { erro: 'loginInvalido' };
    }
    default:
      return { erro: 'acaoInvalida' };
  }
}

function receber(campos) {
  const c = contas.get(campos.idUsuario);
  const valor = parseInt(campos.valor, 10);
  if (!c || !(valor > 0)) return { erro: 'usuario' };
  if (campos.tipo === 'presente') {
    if (c.presente > agora() || valor !== 50) return { erro: 'presente' };
    c.presente = agora() + DIA;
  } else if (campos.tipo === 'normal') {
    if (c.roleta > agora() || valor > 900) return { erro: 'roleta' };
    c.roleta = agora() + DIA;
  } else if (campos.tipo === 'vip') {
    if (c.vip < 1 || valor > 1000000) return { erro: 'roletaVip' };
    c.vip--;
  } else return { erro: 'tipo' };
  c.saldo += valor;
  return { saldo: c.saldo };
}

function iap(recibo) {
  const c = contas.get(recibo.idUsuario);
  const produto = PRODUTOS.find((p) => p.id === recibo.produto);
  if (!c || !produto || !recibo.TransactionID || recibos.has(recibo.TransactionID)) return { erro: '1', mens: 'Compra não validada.' };
  recibos.add(recibo.TransactionID);
  if (produto.t === 'noa') return { noa: 'sim' };
  if (produto.t === 'roleta') { c.vip++; return { saldo: c.saldo }; }
  c.saldo += produto.moedas;
  return { saldo: c.saldo };
}

function rank() {
  return [...contas.values()].sort((a, b) => b.pontos - a.pontos).slice(0, 50).map((c) => ({ idUsuario: c.id, nome: c.nome, pontos: c.pontos }));
}

// ------------------------------------------------------------------------------------- HTTP

const server = http.createServer((req, res) => {
  const url = new URL(req.url, 'http://localhost');
  const partes = [];
  req.on('data', (d) => partes.push(d));
  req.on('end', () => {
    const corpo = Buffer.concat(partes);
    const campos = Object.fromEntries(new URLSearchParams(req.headers['content-type'] === 'application/x-www-form-urlencoded' ? corpo.toString() : ''));
    const json = (o) => { res.writeHead(200, { 'Content-Type': 'application/json' }); res.end(JSON.stringify(o)); };
    const texto = (t) => { res.writeHead(200, { 'Content-Type': 'text/plain' }); res.end(String(t)); };
    const c = contas.get(campos.idUsuario);
    switch (req.method + ' ' + url.pathname) {
      case 'POST /': return json(api(campos));
      case 'POST /listarIap': return json(PRODUTOS.map(({ id, n, b, t }) => ({ id, n, b, t })));
      case 'POST /iapUnity': try { return json(iap(JSON.parse(corpo.toString()))); } catch (e) { return json({ erro: '1', mens: 'Recibo inválido.' }); }
      case 'POST /rank': return json(rank());
      case 'POST /presente': return texto(!c ? 'erro' : c.presente <= agora() ? 'ok' : Math.ceil(c.presente - agora()));
      case 'POST /roletaGratis': return texto(!c ? 'erro' : c.roleta <= agora() ? 'ok' : Math.ceil(c.roleta - agora()));
      case 'POST /receber': return json(receber(campos));
      case 'POST /c/mudar_foto.php': {
        const conta = porToken(url.searchParams.get('token')) || porFacebook((url.searchParams.get('token') || '').slice(3));
        if (!conta || corpo.length === 0) return texto('erro');
        fotos.set(conta.id, corpo);
        return texto('ok');
      }
      case 'POST /c/registrar_erro.php': case 'GET /c/registrar_erro.php': return texto('ok');
      case 'GET /me/friends': {
        const eu = facebookId((url.searchParams.get('access_token') || '').replace(/^fb:/, ''));
        return json({ data: [...contas.values()].filter((x) => x.facebook && x.facebook !== eu).map((x) => ({ id: x.facebook, name: x.nome })) });
      }
      default: {
        if (req.method !== 'GET') { res.writeHead(404); return res.end(); }
        const id = [...fotos.keys()].find((k) => url.pathname.includes(k));
        res.writeHead(200, { 'Content-Type': id ? 'image/jpeg' : 'image/png' });
        return res.end(id ? fotos.get(id) : SEM_FOTO);
      }
    }
  });
});

// ------------------------------------------------------------------------------------- socket

const io = new Server(server);
const esperando = [];         // jogadores waiting for an opponent: {conta, regra, aposta, timer}
const partidas = new Map();   // id -> partida
const desafios = new Map();
let proximaPartida = 1;

const jogador = (conta, numero) => ({ id: conta ? conta.id : 'robo', numero, nome: conta ? conta.nome : 'Robot', foto: '', facebook: conta ? conta.facebook : '' });
const enviar = (conta, ...args) => { if (conta && conta.socket && !conta.ausente) conta.socket.emit(...args); };

/// Starts a match: the first conta is numero 0 and moves first; with one conta, a bot is numero 1.
function comecar(contas2, regra, aposta) {
  const p = { id: proximaPartida++, contas: contas2, regra, aposta, tick: 1, vez: 0, ticks: [], inicioVez: agora(), bot: contas2.length === 1 };
  const lista = [jogador(contas2[0], 0), jogador(contas2[1], 1)];
  for (const c of contas2) { c.saldo -= aposta; c.partida = p; }
  partidas.set(p.id, p);
  p.lista = lista;
  for (const c of contas2) enviar(c, 'aj', lista);
  for (const c of contas2) enviar(c, 'comecar', lista, regra, p.id, 0, p.bot ? 1 : 0);
}

/// Ends a match with its winner (numero); the winner takes both stakes and the points.
function fim(p, vencedor) {
  if (p.fim !== undefined) return;
  p.fim = vencedor;
  partidas.delete(p.id);
  const pontos = 10 + Math.floor(p.aposta / 10);
  const ganhador = p.contas[vencedor];
  if (ganhador) { ganhador.saldo += 2 * p.aposta; ganhador.pontos += pontos; }
  for (const c of p.contas) { c.partida = null; c.ausente = false; enviar(c, 'fim', vencedor, pontos, p.aposta); }
}

const numeroDe = (p, conta) => p.contas.indexOf(conta);

function logado(socket, conta, codigoVersao) {
  conta.socket = socket;
  socket.conta = conta;
  socket.emit('logado', conta.facebook, conta.nome, conta.id, 0, conta.saldo, conta.pontos, '');
  if (+codigoVersao < +(process.env.VERSAO_MINIMA || 0))
    socket.emit('alerta', 1, 'Atualizar', 'Depois', 'Nova versão', 'Há uma nova versão do jogo.', '', '', 0);
}

io.on('connection', (socket) => {
  // A sign-in token ("fb:NAME"), or the game's own token.
  socket.on('login', (fbToken, push, versao, codigoVersao) => {
    if (porToken(fbToken)) return logado(socket, porToken(fbToken), codigoVersao);
    const nome = String(fbToken || '').replace(/^fb:/, '');
    if (!String(fbToken).startsWith('fb:') || !nome) return socket.emit('erroApi', 'login', 'Sessão do Facebook inválida');
    const id = facebookId(nome);
    logado(socket, porFacebook(id) || novaConta(nome, '', '', id), codigoVersao);
  });
  socket.on('loginToken', (id, token, push, versao, codigoVersao) => {
    const conta = contas.get(id);
    if (!conta || conta.token !== token) return socket.emit('erroApi', 'login', 'Token inválido');
    logado(socket, conta, codigoVersao);
  });
  socket.on('saldo', () => socket.conta && socket.emit('saldo', socket.conta.saldo));

  socket.on('entrarPartida', (regra, jogadores, aposta) => {
    const conta = socket.conta;
    if (!conta) return socket.emit('erroApi', 'login', 'Entre novamente');
    if (conta.partida || esperando.some((e) => e.conta === conta)) return socket.emit('erroApi', 'partida', 'Você já está em uma partida');
    aposta = parseInt(aposta, 10) || 0;
    if (conta.saldo < aposta) return socket.emit('semsaldo', conta.saldo, aposta);
    const outro = esperando.findIndex((e) => e.regra === regra && e.aposta === aposta && e.conta !== conta);
    if (outro >= 0) {
      const e = esperando.splice(outro, 1)[0];
      clearTimeout(e.timer);
      return comecar([e.conta, conta], regra, aposta);
    }
    socket.emit('aj', [jogador(conta, 0), { id: '', numero: -1, nome: '', foto: '', facebook: '' }]);
    const e = { conta, regra, aposta };
    e.timer = setTimeout(() => { esperando.splice(esperando.indexOf(e), 1); comecar([conta], regra, aposta); }, BOT_WAIT * 1000);
    esperando.push(e);
  });

  socket.on('m', (r1, c1, r2, c2, tick, numero) => {
    const p = socket.conta && socket.conta.partida;
    if (!p) return;
    p.tick = tick + 1;
    p.ticks.push({ id: p.tick, t: 'mov', j: numero, m: [r1, c1, r2, c2].join(',') });
    for (const c of p.contas) if (c !== socket.conta) enviar(c, 'm', numero, [r1, c1, r2, c2].join(','), p.tick);
  });
  socket.on('mv', (tick) => {
    const p = socket.conta && socket.conta.partida;
    if (!p) return;
    p.tick = tick + 1;
    p.vez = 1 - p.vez;
    p.inicioVez = agora();
    p.ticks.push({ id: p.tick, t: 'mv', j: -1, m: '' });
    for (const c of p.contas) enviar(c, 'mv', p.vez, p.tick);
  });
  // The side to move has no move, or ran out of time: the other side wins.
  socket.on('vit', () => { const p = socket.conta && socket.conta.partida; if (p) fim(p, 1 - p.vez); });
  socket.on('timeout', () => { const p = socket.conta && socket.conta.partida; if (p) fim(p, 1 - p.vez); });
  socket.on('abandonarPartida', () => {
    const p = socket.conta && socket.conta.partida;
    if (p) fim(p, 1 - numeroDe(p, socket.conta));
    const i = esperando.findIndex((e) => e.conta === socket.conta);
    if (i >= 0) { clearTimeout(esperando[i].timer); esperando.splice(i, 1); }
  });
  socket.on('fsair', () => { const p = socket.conta && socket.conta.partida; if (p) fim(p, 1 - numeroDe(p, socket.conta)); });
  socket.on('st', () => { if (socket.conta) socket.conta.ausente = true; });
  socket.on('vt', () => {
    const conta = socket.conta;
    if (!conta) return;
    conta.ausente = false;
    const p = conta.partida;
    if (!p) return socket.emit('volte', 'perfil');
    const resta = Math.max(0, Math.ceil(TEMPO_JOGADA - (agora() - p.inicioVez)));
    socket.emit('volte', 'jogo', p.ticks.map((t) => JSON.stringify(t)), resta + 1, numeroDe(p, conta), p.regra, p.lista, p.bot ? 1 : 0);
  });

  socket.on('dis', (idAmigo, nome, jogadores, aposta) => {
    const amigo = porFacebook(String(idAmigo));
    const valor = parseInt(aposta, 10) || 0;
    const motivo = !socket.conta || socket.conta.saldo < valor ? 'saldo'
      : !amigo || !amigo.socket || !amigo.socket.connected || amigo.partida ? 'indisponivel' : amigo.saldo < valor ? 'saldo' : '';
    socket.emit('rdis', motivo ? 0 : 1, idAmigo, nome, 1, motivo, valor);
  });
  socket.on('desafio', (regra, jogadores, aposta, idAmigo) => {
    const amigo = porFacebook(String(idAmigo));
    if (!socket.conta || !amigo) return;
    const d = { id: crypto.randomUUID(), de: socket.conta, para: amigo, regra, aposta: parseInt(aposta, 10) || 0 };
    desafios.set(d.id, d);
    const pessoa = (c) => ({ fake: 0, idUsuario: c.id, nome: c.nome, status: 1 });
    for (const c of [d.de, d.para]) enviar(c, 'jdes', d.id, TEMPO_DESAFIO, regra, 2, d.aposta, pessoa(d.de), pessoa(d.para));
    d.timer = setTimeout(() => { if (desafios.delete(d.id)) for (const c of [d.de, d.para]) enviar(c, 'dcan'); }, TEMPO_DESAFIO * 1000);
  });
  socket.on('respdes', (id, resposta) => {
    const d = desafios.get(id);
    if (!d || socket.conta !== d.para) return;
    desafios.delete(id);
    clearTimeout(d.timer);
    resposta = parseInt(resposta, 10);
    const idPartida = resposta === 1 ? proximaPartida : 0;
    for (const c of [d.de, d.para]) enviar(c, 'respdes', id, 2, idPartida, resposta);
    if (resposta === 1) comecar([d.de, d.para], d.regra, d.aposta);
  });
  socket.on('cancelarDesafio', (id) => {
    const d = desafios.get(id);
    if (!d) return;
    desafios.delete(id);
    clearTimeout(d.timer);
    for (const c of [d.de, d.para]) enviar(c, 'dcan');
  });
  socket.on('disconnect', () => { if (socket.conta && socket.conta.socket === socket) socket.conta.socket = null; });
});

server.listen(PORT, '127.0.0.1', () => console.log('stand-in server on http://127.0.0.1:' + PORT));
