/*
 * Stand-in for the Milenor SDK's native side (libMilenorSDK) and its servers.
 * Exports every _milenor_* entry that a [DllImport("MilenorSDK")] in src/ names.
 * State is plain and in memory: the device's guest account, submitted leaderboard
 * scores, mailbox and actor messages, lobbies, stored attributes and parameters.
 * Answers go through the callbacks that the C# side registered; they are queued
 * and fired from _milenor_update, the frame pump. Payment answers unsupported.
 * Strings returned to C# are malloc'd (the marshaller frees them).
 */
#include <stdarg.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

typedef void *P;
typedef const char *S;

/* ---------------------------------------------------------------- strings, JSON */

typedef struct { char *s; size_t n; } sb;

static void add(sb *b, S f, ...)
{
	va_list a;
	va_start(a, f);
	int k = vsnprintf(NULL, 0, f, a);
	va_end(a);
	b->s = realloc(b->s, b->n + k + 1);
	va_start(a, f);
	vsnprintf(b->s + b->n, k + 1, f, a);
	va_end(a);
	b->n += k;
}

static char *dup(S s) { return strdup(s ? s : ""); }

static void put(char *buf, int len, S s)
{
	if (buf && len > 0)
		snprintf(buf, len, "%s", s ? s : "");
}

/* a JSON string literal; kept in a ring of 8, so a few may share one add() */
static char *jq(S s)
{
	static char *ring[8];
	static int at;
	sb b = {0};
	add(&b, "\"");
	for (s = s ? s : ""; *s; s++) {
		if (*s == '"' || *s == '\\') add(&b, "\\%c", *s);
		else if ((unsigned char)*s < 0x20) add(&b, "\\u%04x", *s);
		else add(&b, "%c", *s);
	}
	add(&b, "\"");
	at = (at + 1) % 8;
	free(ring[at]);
	return ring[at] = b.s;
}

static S ws(S p)
{
	while (p && *p && strchr(" \t\r\n", *p)) p++;
	return p;
}

/* the end of the JSON value starting at p */
static S skip(S p)
{
	p = ws(p);
	if (*p == '"') {
		for (p++; *p && *p != '"'; p++)
			if (*p == '\\' && p[1]) p++;
		return *p ? p + 1 : p;
	}
	if (*p == '{' || *p == '[') {
		int d = 0;
		do {
			if (*p == '"') { p = skip(p); continue; }
			if (*p == '{' || *p == '[') d++;
			else if (*p == '}' || *p == ']') d--;
			p++;
		} while (*p && d);
		return p;
	}
	while (*p && !strchr(",}] \t\r\n", *p)) p++;
	return p;
}

/* the JSON string at p, unescaped; NULL when p is not a string */
static char *unq(S p)
{
	p = ws(p);
	if (!p || *p != '"') return NULL;
	char *r = malloc(strlen(p) + 1), *o = r;
	for (p++; *p && *p != '"'; p++) {
		if (*p != '\\') { *o++ = *p; continue; }
		if (!p[1]) break;
		switch (*++p) {
		case 'n': *o++ = '\n'; break;
		case 't': *o++ = '\t'; break;
		case 'r': *o++ = '\r'; break;
		case 'b': *o++ = '\b'; break;
		case 'f': *o++ = '\f'; break;
		case 'u': {
			char h[5] = {0};
			strncpy(h, p + 1, 4);
			unsigned c = strtoul(h, NULL, 16);
			p += strlen(h);
			if (c < 0x80) *o++ = c;
			else if (c < 0x800) { *o++ = 0xC0 | c >> 6; *o++ = 0x80 | (c & 0x3F); }
			else { *o++ = 0xE0 | c >> 12; *o++ = 0x80 | (c >> 6 & 0x3F); *o++ = 0x80 | (c & 0x3F); }
			break;
		}
		default: *o++ = *p;
		}
	}
	*o = 0;
	return r;
}

/* the value of a top-level member of a JSON object */
static S jget(S p, S key)
{
	p = ws(p);
	if (!p || *p != '{') return NULL;
	for (p = ws(p + 1); *p == '"';) {
		char *k = unq(p);
		int hit = !strcmp(k, key);
		free(k);
		p = ws(skip(p));
		if (*p == ':') p = ws(p + 1);
		if (hit) return p;
		p = ws(skip(p));
		if (*p == ',') p = ws(p + 1);
	}
	return NULL;
}

/* whether p holds one JSON object, roughly */
static int jobject(S p)
{
	p = ws(p ? p : "");
	S e = skip(p);
	return *p == '{' && e[-1] == '}' && !*ws(e);
}

static char *jraw(S v) { return v ? strndup(v, skip(v) - v) : NULL; }

/* walking a JSON array: first element, and the one after e */
static S jfirst(S p)
{
	p = ws(p);
	if (!p || *p != '[') return NULL;
	p = ws(p + 1);
	return *p == ']' ? NULL : p;
}

static S jafter(S e)
{
	e = ws(skip(e));
	return *e == ',' ? ws(e + 1) : NULL;
}

static int in_ids(S ids, S id)
{
	for (S e = jfirst(ids); e; e = jafter(e)) {
		char *v = unq(e);
		int hit = v && !strcmp(v, id);
		free(v);
		if (hit) return 1;
	}
	return 0;
}

/* ---------------------------------------------------------------- callback queue */

typedef struct ev {
	char sig[8];
	P fn, p[3];
	char *s[3];
	int i[2];
	int64_t l;
	struct ev *next;
} ev;

static ev *q_head, *q_tail;

/* queues fn(args); sig names the arguments: p pointer, i int, l int64, s string
   (copied), S string (malloc'd, handed over) */
static void post(P fn, S sig, ...)
{
	ev *e = calloc(1, sizeof *e);
	int np = 0, ni = 0, ns = 0;
	va_list a;
	va_start(a, sig);
	e->fn = fn;
	for (int k = 0; sig[k]; k++) {
		e->sig[k] = sig[k] == 'S' ? 's' : sig[k];
		switch (sig[k]) {
		case 'p': e->p[np++] = va_arg(a, P); break;
		case 'i': e->i[ni++] = va_arg(a, int); break;
		case 'l': e->l = va_arg(a, int64_t); break;
		case 's': e->s[ns++] = dup(va_arg(a, S)); break;
		case 'S': e->s[ns++] = va_arg(a, char *); break;
		}
	}
	va_end(a);
	if (q_tail) q_tail->next = e; else q_head = e;
	q_tail = e;
}

static void fire(ev *e)
{
	P f = e->fn, *p = e->p;
	char **s = e->s;
	int *i = e->i;
	S g = e->sig;
	if (!f) return;
#define SIG(x) else if (!strcmp(g, x))
	if (!*g) ((void (*)(void))f)();
	SIG("i") ((void (*)(int))f)(i[0]);
	SIG("s") ((void (*)(S))f)(s[0]);
	SIG("p") ((void (*)(P))f)(p[0]);
	SIG("is") ((void (*)(int, S))f)(i[0], s[0]);
	SIG("pi") ((void (*)(P, int))f)(p[0], i[0]);
	SIG("pl") ((void (*)(P, int64_t))f)(p[0], e->l);
	SIG("pp") ((void (*)(P, P))f)(p[0], p[1]);
	SIG("pli") ((void (*)(P, int64_t, int))f)(p[0], e->l, i[0]);
	SIG("ipp") ((void (*)(int, P, P))f)(i[0], p[0], p[1]);
	SIG("spp") ((void (*)(S, P, P))f)(s[0], p[0], p[1]);
	SIG("pps") ((void (*)(P, P, S))f)(p[0], p[1], s[0]);
	SIG("ppi") ((void (*)(P, P, int))f)(p[0], p[1], i[0]);
	SIG("pis") ((void (*)(P, int, S))f)(p[0], i[0], s[0]);
	SIG("psi") ((void (*)(P, S, int))f)(p[0], s[0], i[0]);
	SIG("iipp") ((void (*)(int, int, P, P))f)(i[0], i[1], p[0], p[1]);
	SIG("ispp") ((void (*)(int, S, P, P))f)(i[0], s[0], p[0], p[1]);
	SIG("sipp") ((void (*)(S, int, P, P))f)(s[0], i[0], p[0], p[1]);
	SIG("psis") ((void (*)(P, S, int, S))f)(p[0], s[0], i[0], s[1]);
	SIG("sippp") ((void (*)(S, int, P, P, P))f)(s[0], i[0], p[0], p[1], p[2]);
	SIG("psiss") ((void (*)(P, S, int, S, S))f)(p[0], s[0], i[0], s[1], s[2]);
	SIG("ssiipp") ((void (*)(S, S, int, int, P, P))f)(s[0], s[1], i[0], i[1], p[0], p[1]);
#undef SIG
}

static void drop_queue(void)
{
	while (q_head) {
		ev *n = q_head->next;
		for (int k = 0; k < 3; k++) free(q_head->s[k]);
		free(q_head);
		q_head = n;
	}
	q_tail = NULL;
}

/* ---------------------------------------------------------------- SDK, identity */

static double clk;          /* seconds pumped through _milenor_update */
static int active = 1;

static int64_t now_ms(void) { return 1420070400000LL + (int64_t)(clk * 1000); }

static void event(S f, ...)
{
	sb b = {0};
	va_list a;
	va_start(a, f);
	int k = vsnprintf(NULL, 0, f, a);
	va_end(a);
	b.s = malloc(k + 1);
	va_start(a, f);
	vsnprintf(b.s, k + 1, f, a);
	va_end(a);
	printf("[MilenorSDK] %s\n", b.s);
	fflush(stdout);
	free(b.s);
}

typedef struct { S serverUrl, clientId, clientSecret, clientVersion, locale, distributionChannel, definition, buildId; } IdentityParams;

static struct { int init, logged; char id[20], nick[12]; char *client, *path; } me;
static struct { P loggedIn, loginErr, timeOk, timeErr, tokenOk, tokenErr, profilesOk, profilesErr, nickOk, nickErr; } idcb;

/* the device's guest account: id and nickname derived from the client id and data path */
static void account(void)
{
	if (me.id[0]) return;
	uint64_t h = 1469598103934665603ULL;
	for (S s = me.client ? me.client : ""; *s; s++) h = (h ^ (unsigned char)*s) * 1099511628211ULL;
	for (S s = me.path ? me.path : ""; *s; s++) h = (h ^ (unsigned char)*s) * 1099511628211ULL;
	snprintf(me.id, sizeof me.id, "%016llx", (unsigned long long)h);
	snprintf(me.nick, sizeof me.nick, "Guest%04u", (unsigned)(h % 10000));
}

void _milenor_initializeSdk(IdentityParams *p, int analytics, S publisher, S product, S path)
{
	free(me.client);
	free(me.path);
	me.client = dup(p ? p->clientId : NULL);
	me.path = dup(path);
	me.init = 1;
	account();
	me.logged = 1;
	event("sdk initialized: client %s, %s", me.client, p && p->serverUrl ? p->serverUrl : "");
}

void _milenor_setSocialNetworks(int *networks, int size) {}

void _milenor_destroySdk(void)
{
	drop_queue();
	me.init = 0;
}

void _milenor_activate(int on) { active = on; }

static void update_lobby(float dt);
static void deliver_mail(void);

void _milenor_update(float dt)
{
	if (!active) return;
	clk += dt;
	update_lobby(dt);
	deliver_mail();
	ev *e = q_head;                  /* what is posted while firing waits for the next frame */
	q_head = q_tail = NULL;
	while (e) {
		ev *n = e->next;
		fire(e);
		for (int k = 0; k < 3; k++) free(e->s[k]);
		free(e);
		e = n;
	}
}

void _milenor_identity_setCallbacks(P loggedIn, P loginErr, P timeOk, P timeErr, P tokenOk, P tokenErr,
	P profilesOk, P profilesErr, P nickOk, P nickErr)
{
	idcb.loggedIn = loggedIn; idcb.loginErr = loginErr;
	idcb.timeOk = timeOk; idcb.timeErr = timeErr;
	idcb.tokenOk = tokenOk; idcb.tokenErr = tokenErr;
	idcb.profilesOk = profilesOk; idcb.profilesErr = profilesErr;
	idcb.nickOk = nickOk; idcb.nickErr = nickErr;
}

/* Automatic and Guest log in the guest account; no social network is reachable */
void _milenor_identity_login_by_method(int method)
{
	if (method > 1) {
		post(idcb.loginErr, "is", 1, "This login method is not available");
		return;
	}
	account();
	me.logged = 1;
	post(idcb.loggedIn, "");
}

/* no login UI here: the guest account signs in */
void _milenor_identity_login_with_ui(int view) { _milenor_identity_login_by_method(1); }

void _milenor_identity_logout(void) { me.logged = 0; }

int _milenor_identity_get_status(void) { return me.logged ? 0 : 2; }

void _milenor_identity_get_user_profile(char *buf, int len)
{
	sb b = {0};
	if (me.logged) add(&b, "{\"accountId\":%s,\"nickname\":%s}", jq(me.id), jq(me.nick));
	else add(&b, "{}");
	put(buf, len, b.s);
	free(b.s);
}

void _milenor_identity_get_nickname(char *buf, int len) { put(buf, len, me.logged ? me.nick : ""); }
void _milenor_identity_getSharedAccountId(char *buf, int len) { put(buf, len, me.logged ? me.id : ""); }
void _milenor_identity_getAvatar(int dimension, char *buf, int len) { put(buf, len, ""); }
void _milenor_identity_getSegment(char *buf, int len) { put(buf, len, ""); }
void _milenor_identity_logged_in_social_network(char *buf, int len) { put(buf, len, "{}"); }
int _milenor_identity_isServiceAvailable(S name) { return me.init; }
char *_milenor_identity_get_configuration_parameter(S key) { return NULL; }

void _milenor_identity_fetch_accesstoken(void)
{
	char token[32];
	snprintf(token, sizeof token, "token-%s", me.id);
	if (me.logged) post(idcb.tokenOk, "s", token);
	else post(idcb.tokenErr, "is", 2, "Not logged in");
}

void _milenor_identity_time(void) { post(idcb.timeOk, "i", (int)(now_ms() / 1000)); }

/* the only account known here is the guest's own */
void _milenor_identity_get_user_profiles(S accountIds)
{
	sb b = {0};
	add(&b, "[");
	if (me.logged && in_ids(accountIds, me.id))
		add(&b, "{\"accountId\":%s,\"nickname\":%s}", jq(me.id), jq(me.nick));
	add(&b, "]");
	post(idcb.profilesOk, "S", b.s);
}

void _milenor_identity_validate_nickname(S nick, int checkUnique, P onSuccess, P onError)
{
	size_t n = nick ? strlen(nick) : 0;
	int ok = n >= 3 && n <= 20;
	post(idcb.nickOk, "ispp", ok, ok ? "" : "A nickname has 3 to 20 characters", onSuccess, onError);
}

/* ---------------------------------------------------------------- analytics, app track */

void _milenor_analytics_logEvent(S name) { event("analytics: %s", name); }
void _milenor_analytics_logEventWithParameters(S name, S params) { event("analytics: %s %s", name, params); }

void _milenor_apptrack_initialize(S appleId, S clientId, S urlScheme, S bundleId) { event("apptrack: initialize %s", bundleId); }
void _milenor_apptrack_destroy(void) {}
void _milenor_apptrack_launch(void) { event("apptrack: launch"); }
void _milenor_apptrack_signup(void) { event("apptrack: signup"); }
void _milenor_apptrack_tutorialpassed(int tutorial) { event("apptrack: tutorial passed %d", tutorial); }
void _milenor_apptrack_playerprogress(int level) { event("apptrack: player progress %d", level); }
void _milenor_apptrack_freeformat(S name) { event("apptrack: %s", name); }
void _milenor_apptrack_setisupgrade(int upgrade) { event("apptrack: upgrade %d", upgrade); }
void _milenor_apptrack_sale(S amount) { event("apptrack: sale %s", amount); }
void _milenor_apptrack_enabledebug(void) {}

/* ---------------------------------------------------------------- leaderboard */

typedef struct { char *level, *acc, *props; int64_t pts; } score;
static score *sc;
static int nsc;
static int64_t req_id;
static struct { P submitOk, matchmakeOk, fetchOk, fetchAllOk, queryOk, err; } lb;

void _milenor_leaderboard_initalize(void) {}
void _milenor_leaderboard_destroy(void) {}

void _milenor_leaderboard_set_callbacks(P submitOk, P matchmakeOk, P fetchOk, P fetchAllOk, P queryOk, P err)
{
	lb.submitOk = submitOk; lb.matchmakeOk = matchmakeOk; lb.fetchOk = fetchOk;
	lb.fetchAllOk = fetchAllOk; lb.queryOk = queryOk; lb.err = err;
}

/* an element of an array of scores: a score object, or a string holding one */
static char *elem(S e) { return *e == '"' ? unq(e) : jraw(e); }

/* one entry per account and level, its best score; entries stay sorted by points, highest first */
static void add_score(S json)
{
	S v = jget(json, "_points");
	score x = { unq(jget(json, "_levelId")), dup(me.id), jraw(jget(json, "_properties")), v ? (int64_t)strtod(v, NULL) : 0 };
	if (!x.props) x.props = dup("{}");
	int k = 0;
	while (k < nsc && (strcmp(sc[k].level, x.level) || strcmp(sc[k].acc, x.acc))) k++;
	if (k < nsc && sc[k].pts >= x.pts) { free(x.level); free(x.acc); free(x.props); return; }
	if (k < nsc) { free(sc[k].level); free(sc[k].acc); free(sc[k].props); }
	else sc = realloc(sc, ++nsc * sizeof *sc);
	while (k > 0 && sc[k - 1].pts < x.pts) { sc[k] = sc[k - 1]; k--; }
	sc[k] = x;
}

/* the entries of a level, best first */
static int level(S lvl, int *out)
{
	int n = 0;
	for (int k = 0; k < nsc; k++)
		if (!strcmp(sc[k].level, lvl ? lvl : "")) out[n++] = k;
	return n;
}

static void score_json(sb *b, int k, int rank)
{
	add(b, "{\"_levelId\":%s,\"_accountId\":%s,\"_rank\":%d,\"_points\":%lld,\"_properties\":%s}",
		jq(sc[k].level), jq(sc[k].acc), rank, (long long)sc[k].pts, sc[k].props);
}

/* count entries of a level from index from (clamped), as a JSON array */
static char *scores(S lvl, int from, int count)
{
	int *l = malloc((nsc + 1) * sizeof *l), n = level(lvl, l);
	sb b = {0};
	add(&b, "[");
	if (from < 0) from = 0;
	if (count < 0) count = n;
	for (int r = from; r < n && r - from < count; r++) {
		if (r > from) add(&b, ",");
		score_json(&b, l[r], r + 1);
	}
	add(&b, "]");
	free(l);
	return b.s;
}

static int own_rank(S lvl)
{
	int *l = malloc((nsc + 1) * sizeof *l), n = level(lvl, l), r = 0;
	while (r < n && strcmp(sc[l[r]].acc, me.id)) r++;
	free(l);
	return r < n ? r : -1;
}

int64_t _milenor_leaderboard_submit_score(S json, P onSuccess, P onError)
{
	char *lvl = unq(jget(json, "_levelId"));
	if (!me.logged) post(lb.err, "ipp", 3, onSuccess, onError);
	else if (!lvl) post(lb.err, "ipp", 2, onSuccess, onError);
	else { add_score(json); post(lb.submitOk, "pp", onSuccess, onError); }
	free(lvl);
	return ++req_id;
}

int64_t _milenor_leaderboard_submit_scores(S json, P onSuccess, P onError)
{
	int ok = me.logged && jfirst(json);
	for (S e = jfirst(json); ok && e; e = jafter(e)) {
		char *j = elem(e), *lvl = unq(jget(j, "_levelId"));
		ok = lvl != NULL;
		free(lvl);
		free(j);
	}
	if (!ok) {
		post(lb.err, "ipp", me.logged ? 2 : 3, onSuccess, onError);
		return ++req_id;
	}
	for (S e = jfirst(json); e; e = jafter(e)) {
		char *j = elem(e);
		add_score(j);
		free(j);
	}
	post(lb.submitOk, "pp", onSuccess, onError);
	return ++req_id;
}

int64_t _milenor_leaderboard_matchmake(S board, S lvl, int offset, uint32_t limit, P onSuccess, P onError)
{
	int r = own_rank(lvl);
	post(lb.matchmakeOk, "Spp", scores(lvl, (r < 0 ? 0 : r) + offset, limit), onSuccess, onError);
	return ++req_id;
}

int64_t _milenor_leaderboard_fetch_score(S board, S lvl, P onSuccess, P onError)
{
	int *l = malloc((nsc + 1) * sizeof *l), r = own_rank(lvl);
	if (r < 0) post(lb.err, "ipp", 1, onSuccess, onError);
	else {
		sb b = {0};
		level(lvl, l);
		score_json(&b, l[r], r + 1);
		post(lb.fetchOk, "Spp", b.s, onSuccess, onError);
	}
	free(l);
	return ++req_id;
}

/* the best entry of each of the given accounts */
int64_t _milenor_leaderboard_fetch_scores(S accountIds, S board, S lvl, P onSuccess, P onError)
{
	int *l = malloc((nsc + 1) * sizeof *l), n = level(lvl, l), first = 1;
	sb b = {0};
	add(&b, "[");
	for (int r = 0; r < n; r++) {
		int seen = 0;
		for (int q = 0; q < r; q++) seen |= !strcmp(sc[l[q]].acc, sc[l[r]].acc);
		if (seen || !in_ids(accountIds, sc[l[r]].acc)) continue;
		if (!first) add(&b, ",");
		score_json(&b, l[r], r + 1);
		first = 0;
	}
	add(&b, "]");
	free(l);
	post(lb.fetchAllOk, "Spp", b.s, onSuccess, onError);
	return ++req_id;
}

typedef struct { S leaderboardId, level; uint32_t fetchLimit; int queryWindow; } QueryParam;

int64_t _milenor_leaderboard_query_scores(QueryParam *q, P onSuccess, P onError)
{
	int limit = q->fetchLimit ? (int)q->fetchLimit : 100, r = own_rank(q->level);
	int from = q->queryWindow == 0 ? 0 : (r < 0 ? 0 : r) - limit / 2;
	post(lb.queryOk, "Spp", scores(q->level, from, limit), onSuccess, onError);
	return ++req_id;
}

/* ---------------------------------------------------------------- mailbox */

typedef struct mail { char *id, *to, *from, *content; int64_t ts; int got; struct mail *next; } mail;
static mail *mails;
static int mail_ids, mb_state, mb_monitor = 1;
static struct { P sendOk, sendErr, eraseOk, eraseErr, state, received; } mb;

void _milenor_mailbox_initialize(void) {}
void _milenor_mailbox_cleanup(void) {}
int _milenor_mailbox_state(void) { return mb_state; }
void _milenor_mailbox_startMonitoring(void) { mb_monitor = 1; }
void _milenor_mailbox_stopMonitoring(void) { mb_monitor = 0; }

void _milenor_mailbox_setCallbacks(P sendOk, P sendErr, P eraseOk, P eraseErr, P state, P received)
{
	mb.sendOk = sendOk; mb.sendErr = sendErr; mb.eraseOk = eraseOk;
	mb.eraseErr = eraseErr; mb.state = state; mb.received = received;
}

/* the guest's messages, all or only those not yet received */
static char *mail_json(int fresh)
{
	sb b = {0};
	int first = 1;
	add(&b, "[");
	for (mail *m = mails; m; m = m->next) {
		if (strcmp(m->to, me.id) || (fresh ? m->got : !m->got)) continue;
		add(&b, "%s{\"type\":\"mailbox\",\"messageId\":%s,\"senderId\":%s,\"creatorId\":%s,\"content\":%s,\"timestamp\":%lld}",
			first ? "" : ",", jq(m->id), jq(m->from), jq(m->from), jq(m->content), (long long)m->ts);
		first = 0;
	}
	add(&b, "]");
	return b.s;
}

static void sync_mail(void)
{
	char *fresh = mail_json(1);
	post(mb.state, "i", mb_state = 1);
	if (strcmp(fresh, "[]")) post(mb.received, "S", fresh);
	else free(fresh);
	for (mail *m = mails; m; m = m->next)
		if (!strcmp(m->to, me.id)) m->got = 1;
	post(mb.state, "i", mb_state = 2);
}

/* while monitoring, new mail for the guest arrives by itself */
static void deliver_mail(void)
{
	if (!mb_monitor || !me.logged) return;
	for (mail *m = mails; m; m = m->next)
		if (!m->got && !strcmp(m->to, me.id)) { sync_mail(); return; }
}

void _milenor_mailbox_sync(void)
{
	if (me.logged) sync_mail();
}

void _milenor_mailbox_send(S accountId, S content, P onSuccess, P onError)
{
	if (!me.logged) { post(mb.sendErr, "ipp", 2, onSuccess, onError); return; }
	if (!accountId || !*accountId || !content) { post(mb.sendErr, "ipp", 1, onSuccess, onError); return; }
	mail *m = calloc(1, sizeof *m), **end = &mails;
	char id[24];
	snprintf(id, sizeof id, "mail-%d", ++mail_ids);
	*m = (mail){ dup(id), dup(accountId), dup(me.id), dup(content), now_ms(), 0, NULL };
	while (*end) end = &(*end)->next;
	*end = m;
	post(mb.sendOk, "pp", onSuccess, onError);
}

char *_milenor_mailbox_getMessages(void) { return mail_json(0); }

void _milenor_mailbox_erase_messages(S messageId, P onSuccess, P onError)
{
	for (mail **m = &mails; *m; m = &(*m)->next) {
		if (strcmp((*m)->id, messageId ? messageId : "") || strcmp((*m)->to, me.id)) continue;
		mail *x = *m;
		*m = x->next;
		free(x->id); free(x->to); free(x->from); free(x->content); free(x);
		post(mb.eraseOk, "pp", onSuccess, onError);
		return;
	}
	post(mb.eraseErr, "ipp", 1, onSuccess, onError);
}

/* ---------------------------------------------------------------- actor messaging */

typedef struct amsg { P actor; int seq; char *json; struct amsg *next; } amsg;
static amsg *amsgs;
static int amsg_seq;
static int64_t am_txn;
static struct { P fetched, sent, err, askRecv, askSent, askErr, tellOk, tellErr, fetchOk, fetchErr; } am;

void _milenor_messaging_set_mailbox_callbacks(P fetched, P sent, P err) { am.fetched = fetched; am.sent = sent; am.err = err; }
void _milenor_messaging_set_ask_callbacks(P recv, P sent, P err) { am.askRecv = recv; am.askSent = sent; am.askErr = err; }
void _milenor_messaging_set_tell_callbacks(P ok, P err) { am.tellOk = ok; am.tellErr = err; }
void _milenor_messaging_set_fetch_callbacks(P ok, P err) { am.fetchOk = ok; am.fetchErr = err; }

P _milenor_messaging_create_mailbox(P actor, int syncPolicy, int cachingPolicy) { return actor; }
void _milenor_messaging_mailbox_startMonitoring(P actor) {}
void _milenor_messaging_mailbox_stopMonitoring(P actor) {}
void _milenor_messaging_mailbox_sync(P actor) { post(am.fetched, "p", actor); }

/* stores a message for an actor with a new id and cursor (and its sender and time, when it has none);
   returns the stored JSON */
static S store(P actor, S json, char *id)
{
	amsg *m = calloc(1, sizeof *m), **end = &amsgs;
	S r = ws(json);
	sb b = {0};
	m->actor = actor;
	m->seq = ++amsg_seq;
	sprintf(id, "msg-%d", m->seq);
	add(&b, "{\"messageId\":%s,\"cursor\":\"%d\"", jq(id), m->seq);
	if (!jget(r, "senderId")) add(&b, ",\"senderId\":%s", jq(me.id));
	if (!jget(r, "creatorId")) add(&b, ",\"creatorId\":%s", jq(me.id));
	if (!jget(r, "timestamp")) add(&b, ",\"timestamp\":%lld", (long long)now_ms());
	for (S p = ws(r + 1); *p == '"';) {
		char *k = unq(p);
		S v = ws(skip(p)), e = skip(*v == ':' ? v + 1 : v);
		if (strcmp(k, "messageId") && strcmp(k, "cursor")) add(&b, ",%.*s", (int)(e - p), p);
		free(k);
		p = ws(e);
		if (*p == ',') p = ws(p + 1);
	}
	add(&b, "}");
	m->json = b.s;
	while (*end) end = &(*end)->next;
	*end = m;
	return m->json;
}

int64_t _milenor_messaging_mailbox_send(P actor, S content)
{
	char id[24];
	sb b = {0};
	add(&b, "{\"type\":\"mail\",\"content\":%s}", jq(content));
	store(actor, b.s, id);
	free(b.s);
	post(am.sent, "pl", actor, ++am_txn);
	post(am.fetched, "p", actor);
	return am_txn;
}

void _milenor_messaging_tell_message(P actor, P request, S json)
{
	char id[24];
	if (!jobject(json)) { post(am.tellErr, "ppi", actor, request, 1); return; }
	store(actor, json, id);
	post(am.tellOk, "pps", actor, request, id);
}

/* nobody else answers here: the actor's answer is the message itself */
void _milenor_messaging_ask_message(P actor, P request, S json)
{
	char id[24];
	if (!jobject(json)) { post(am.askErr, "ppi", actor, request, 1); return; }
	S stored = store(actor, json, id);
	post(am.askSent, "pps", actor, request, id);
	post(am.askRecv, "pps", actor, request, stored);
}

/* direction 0 forward (after the cursor, oldest first), 1 backward (before it, newest first) */
void _milenor_messaging_fetch_message(P actor, P request, S cursor, int direction, uint32_t amount)
{
	int c = cursor && *cursor ? atoi(cursor) : (direction ? amsg_seq + 1 : 0), n = 0;
	amsg *l[amsg_seq + 1];
	for (amsg *m = amsgs; m; m = m->next)
		if (m->actor == actor && (direction ? m->seq < c : m->seq > c)) l[n++] = m;
	sb b = {0};
	add(&b, "[");
	for (int k = 0; k < n && k < (int)amount; k++)
		add(&b, "%s%s", k ? "," : "", l[direction ? n - 1 - k : k]->json);
	add(&b, "]");
	post(am.fetchOk, "ppS", actor, request, b.s);
}

/* ---------------------------------------------------------------- friends, social */

static struct { P connectOk, connectErr, isOk, isErr, friendsOk, friendsErr, disconnectOk, disconnectErr; } fr;
static char *social_params;

void _milenor_friends_initialize(void) {}
void _milenor_friends_destroy(void) {}

void _milenor_friends_setCallbacks(P connectOk, P connectErr, P isOk, P isErr, P friendsOk, P friendsErr, P disconnectOk, P disconnectErr)
{
	fr.connectOk = connectOk; fr.connectErr = connectErr; fr.isOk = isOk; fr.isErr = isErr;
	fr.friendsOk = friendsOk; fr.friendsErr = friendsErr; fr.disconnectOk = disconnectOk; fr.disconnectErr = disconnectErr;
}

/* no social network is reachable: the guest has no friends and no social profile */
void _milenor_friends_connect(P onSuccess, P onError, int network) { post(fr.connectErr, "iipp", network, 1, onSuccess, onError); }
void _milenor_friends_is_connected(P onSuccess, P onError, int network) { post(fr.isErr, "ssiipp", "{}", "{}", network, 2, onSuccess, onError); }
void _milenor_friends_disconnect(P onSuccess, P onError, int network) { post(fr.disconnectOk, "ipp", network, onSuccess, onError); }
void _milenor_friends_get_friends(P onSuccess, P onError) { post(fr.friendsOk, "spp", "[]", onSuccess, onError); }

void _milenor_friends_store_create(P refreshed) { post(refreshed, ""); }
char *_milenor_friends_store_get_friend(S accountId) { return NULL; }
char *_milenor_friends_store_get_friends(S excludedAccountIds) { return dup("[]"); }
char *_milenor_friends_store_get_social_network_friends(int network, int maxNumber, S excludedUids) { return dup("[]"); }

static struct { P shareOk, requestOk, err; } so;

void _milenor_social_manager_setCallbacks(P shareOk, P requestOk, P err) { so.shareOk = shareOk; so.requestOk = requestOk; so.err = err; }
void _milenor_social_manager_share(P request, int service, P onSuccess, P onError) { post(so.err, "iipp", 1, service, onSuccess, onError); }
void _milenor_social_manager_send_app_request(P request, int service, P onSuccess, P onError) { post(so.err, "iipp", 1, service, onSuccess, onError); }
char *_milenor_social_get_social_network_global_parameters(void) { return dup(social_params ? social_params : "{}"); }

void _milenor_social_set_social_network_global_parameters(S json)
{
	free(social_params);
	social_params = dup(json);
}

/* ---------------------------------------------------------------- matchmaking */

static struct { P get, set, match; } off;
static char *attributes;

void _milenor_offlinematchmaker_initialize(void) {}
void _milenor_offlinematchmaker_destroy(void) {}
void _milenor_offlinematchmaker_setCallbacks(P get, P set, P match) { off.get = get; off.set = set; off.match = match; }
void _milenor_offlinematchmaker_getAttributes(P cb) { post(off.get, "pis", cb, 0, attributes ? attributes : "{}"); }

void _milenor_offlinematchmaker_setAttributes(S json, P cb)
{
	if (!jobject(json)) { post(off.set, "pi", cb, 2); return; }
	free(attributes);
	attributes = dup(json);
	post(off.set, "pi", cb, 0);
}

/* the guest is the only user, and a user is not matched with itself */
void _milenor_offlinematchmaker_matchUsers(S function, S arguments, P cb, int maxResults) { post(off.match, "pis", cb, 0, "[]"); }

static struct { P join, leave, fetch; } on;
static struct { char *lobby; P cb; float left; } waiting;
static sb lobbies;          /* every lobby joined so far, as a JSON array body */

void _milenor_onlinematchmaker_initialize(void) {}
void _milenor_onlinematchmaker_destroy(void) {}
void _milenor_onlinematchmaker_setCallbacks(P join, P leave, P fetch) { on.join = join; on.leave = leave; on.fetch = fetch; }

/* the guest waits in the lobby; nobody else joins, so the wait ends at its timeout */
void _milenor_onlinematchmaker_joinlobby(S lobby, int timeout, P cb)
{
	if (!lobby || !*lobby) { post(on.join, "psiss", cb, "Invalid lobby", 2, "[]", ""); return; }
	if (timeout <= 0) { post(on.join, "psiss", cb, "Invalid timeout", 5, "[]", ""); return; }
	if (waiting.lobby) { post(on.join, "psiss", cb, "A join lobby call is in progress", 6, "[]", ""); return; }
	sb l = {0};
	add(&l, "[%s]", lobbies.s ? lobbies.s : "");
	if (!in_ids(l.s, lobby)) add(&lobbies, "%s%s", lobbies.n ? "," : "", jq(lobby));
	free(l.s);
	waiting.lobby = dup(lobby);
	waiting.cb = cb;
	waiting.left = timeout;
}

static void update_lobby(float dt)
{
	if (!waiting.lobby || (waiting.left -= dt) > 0) return;
	post(on.join, "psiss", waiting.cb, "No other players joined the lobby before the timeout", 3, "[]", "");
	free(waiting.lobby);
	waiting.lobby = NULL;
	waiting.cb = NULL;
}

void _milenor_onlinematchmaker_leavelobby(S lobby, P cb)
{
	if (!waiting.lobby || strcmp(waiting.lobby, lobby ? lobby : "")) { post(on.leave, "psi", cb, "Not in this lobby", 2); return; }
	post(on.join, "psiss", waiting.cb, "Join lobby cancelled", 1, "[]", "");
	post(on.leave, "psi", cb, "Left the lobby", 0);
	free(waiting.lobby);
	waiting.lobby = NULL;
	waiting.cb = NULL;
}

void _milenor_onlinematchmaker_fetchLobbies(P cb)
{
	sb l = {0};
	add(&l, "[%s]", lobbies.s ? lobbies.s : "");
	post(on.fetch, "psiS", cb, "", 0, l.s);
}

/* ---------------------------------------------------------------- notifications */

static struct { P regOk, regErr, unregOk, unregErr; } nt;
static char *device_token;

void _milenor_notificationService_initialize(S token) { free(device_token); device_token = dup(token); }
void _milenor_notificationService_destroy(void) {}
void _milenor_notificationService_setCallbacks(P regOk, P regErr, P unregOk, P unregErr) { nt.regOk = regOk; nt.regErr = regErr; nt.unregOk = unregOk; nt.unregErr = unregErr; }
void _milenor_notificationService_unRegisterDevice(void) { post(nt.unregOk, ""); }

void _milenor_notificationService_registerDevice(void)
{
	if (device_token && *device_token) post(nt.regOk, "");
	else post(nt.regErr, "is", 400, "No device token");
}

/* ---------------------------------------------------------------- assets: no CDN here */

static struct { P loadOk, loadErr, progress, metaOk, metaErr; } as;

void _milenor_assets_initialize(int useSegmentation) {}
void _milenor_assets_destroy(void) {}
int _milenor_assets_is_segmentation(void) { return 0; }
char *_milenor_assets_get(S name) { return dup(""); }
char *_milenor_assets_getChecksum(S name) { return dup(""); }

void _milenor_assets_setCallbacks(P loadOk, P loadErr, P progress, P metaOk, P metaErr)
{
	as.loadOk = loadOk; as.loadErr = loadErr; as.progress = progress; as.metaOk = metaOk; as.metaErr = metaErr;
}

void _milenor_assets_load(P onSuccess, P onError, P onProgress, S files) { post(as.loadErr, "sippp", files, 0, onSuccess, onError, onProgress); }
void _milenor_assets_loadMetadata(P onSuccess, P onError, S files) { post(as.metaErr, "sipp", files, 0, onSuccess, onError); }
void _milenor_assets_load_all_metadata(P onSuccess, P onError) { post(as.metaOk, "spp", "{}", onSuccess, onError); }

/* ---------------------------------------------------------------- age gender, appflock */

static P ag_completed, ag_cancelled;

void _milenor_age_gender_query_set_callbacks(P completed, P cancelled) { ag_completed = completed; ag_cancelled = cancelled; }
void _milenor_age_gender_query_set_requires_gender(int requiresGender) {}
/* no dialog to answer it here */
void _milenor_age_gender_query_show(int cancellable, S title, P onCompleted, P onCancelled) { post(ag_cancelled, "pp", onCompleted, onCancelled); }

char *_milenor_appflock_get_device_short_name(void) { return dup("android"); }
void _milenor_appflock_register_device(P dispatcher, P cb, S name) { post(dispatcher, "pi", cb, 1); }

/* ---------------------------------------------------------------- payment: not supported */

#define NO_PAYMENTS "Payments are not supported on this device"

static int unsupported(P onError)
{
	post(onError, "is", -2, NO_PAYMENTS);
	return 0;
}

int _milenor_payment_is_supported(void) { return 0; }
int _milenor_payment_is_enabled(void) { return 0; }
int _milenor_payment_is_initialized(void) { return 0; }
int _milenor_payment_get_capabilities(void) { return 0; }
float _milenor_payment_purchase_limit(void) { return 0; }
void _milenor_payment_destroy(void) {}
void _milenor_payment_get_current_provider(char *buf, int len) { put(buf, len, ""); }
void _milenor_payment_get_providers(char *buf, int len) { put(buf, len, ""); }
int _milenor_payment_get_products(char *buf, int len, int rewards) { put(buf, len, ""); return 0; }
int _milenor_payment_get_vouchers(char *buf, int len) { put(buf, len, ""); return 0; }
int _milenor_payment_initialize(P ok, P err, P progress, S bundleId, S provider) { return unsupported(err); }
int _milenor_payment_initialize_local(P ok, P err, P progress, S catalog, S bundleId, S provider) { return unsupported(err); }
int _milenor_payment_restore(P ok, P err, P progress) { return unsupported(err); }
int _milenor_payment_fetch(P ok, P err) { return unsupported(err); }
int _milenor_payment_consume_voucher(S voucherId, P ok, P err) { return unsupported(err); }
int _milenor_payment_redeem_code(S code, P ok, P err) { return unsupported(err); }
int _milenor_payment_verify_code(S code, P ok, P err) { return unsupported(err); }
int _milenor_payment_send_gift(S productId, S accountId, P ok, P err) { return unsupported(err); }
int _milenor_payment_verify_reward(S ruleId, P ok, P err) { return unsupported(err); }

int _milenor_payment_purchase_product(S productId, P ok, P err, P progress)
{
	sb b = {0};
	add(&b, "{\"productId\":%s,\"status\":1,\"statusString\":\"%s\"}", jq(productId), NO_PAYMENTS);
	post(err, "iS", -2, b.s);
	return 0;
}
