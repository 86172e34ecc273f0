-- Схема файла соревнования, версия 1. Перечисления хранятся своими именами (ResultStatus 'OK',
-- Timing 'Auto' …), пол — кодами M/F/X, марки — целыми (мс, мм, очки), ветер — в десятых м/с.
-- Каждая таблица сохраняет rowid: журнал отката повторяет правки по нему.

CREATE TABLE meta (
    key   TEXT PRIMARY KEY,
    value TEXT DEFAULT ''
);

CREATE TABLE team (
    id         INTEGER PRIMARY KEY,
    name       TEXT DEFAULT '',
    short_name TEXT DEFAULT '',
    region     TEXT DEFAULT ''
);

CREATE TABLE athlete (
    id          INTEGER PRIMARY KEY,
    bib         TEXT DEFAULT '',
    last_name   TEXT DEFAULT '',
    first_name  TEXT DEFAULT '',
    middle_name TEXT DEFAULT '',
    gender      TEXT NOT NULL DEFAULT 'M',
    birth_date  TEXT,
    birth_year  INTEGER,
    team_id     INTEGER REFERENCES team (id) ON DELETE SET NULL,
    license     TEXT DEFAULT '',
    coach       TEXT DEFAULT '',
    city        TEXT DEFAULT '',
    region      TEXT DEFAULT '',
    note        TEXT DEFAULT ''
);

CREATE TABLE relay_team (
    id          INTEGER PRIMARY KEY,
    team_id     INTEGER NOT NULL REFERENCES team (id) ON DELETE CASCADE,
    designation TEXT DEFAULT '',
    gender      TEXT NOT NULL DEFAULT 'M',
    bib         TEXT DEFAULT ''
);

CREATE TABLE event (
    id            INTEGER PRIMARY KEY,
    number        INTEGER NOT NULL UNIQUE,
    name          TEXT DEFAULT '',
    gender        TEXT NOT NULL DEFAULT 'M',
    discipline    TEXT NOT NULL,
    age_group     TEXT DEFAULT '',
    distance      INTEGER,
    details       TEXT DEFAULT '',
    is_relay      INTEGER NOT NULL DEFAULT 0,
    relay_legs    INTEGER NOT NULL DEFAULT 0,
    timing        TEXT NOT NULL DEFAULT 'Auto',
    is_scored     INTEGER NOT NULL DEFAULT 0,
    combined_type TEXT,
    rank_norms    TEXT DEFAULT '',
    sort_order    INTEGER NOT NULL DEFAULT 0
);

CREATE TABLE record (
    id       INTEGER PRIMARY KEY,
    event_id INTEGER NOT NULL REFERENCES event (id) ON DELETE CASCADE,
    sort     INTEGER NOT NULL DEFAULT 0,
    code     TEXT DEFAULT '',
    mark     INTEGER,
    holder   TEXT DEFAULT ''
);

CREATE TABLE round (
    id                  INTEGER PRIMARY KEY,
    event_id            INTEGER NOT NULL REFERENCES event (id) ON DELETE CASCADE,
    number              INTEGER NOT NULL,
    name                TEXT DEFAULT '',
    start_time          TEXT,
    lanes               INTEGER NOT NULL,
    heat_count          INTEGER,
    lane_preference     TEXT,
    heat_assignment     TEXT NOT NULL,
    heat_order          TEXT NOT NULL,
    lane_assignment     TEXT NOT NULL,
    lane_draw           TEXT NOT NULL,
    advance_by_place    INTEGER NOT NULL DEFAULT 0,
    advance_by_mark     INTEGER NOT NULL DEFAULT 0,
    next_round_ranking  TEXT NOT NULL,
    combined_discipline TEXT,
    attempts            INTEGER NOT NULL DEFAULT 0,
    finalists           INTEGER NOT NULL DEFAULT 0,
    qualifying_standard INTEGER,
    weather             TEXT DEFAULT ''
);

CREATE TABLE entry (
    id                 INTEGER PRIMARY KEY,
    event_id           INTEGER NOT NULL REFERENCES event (id) ON DELETE CASCADE,
    athlete_id         INTEGER REFERENCES athlete (id) ON DELETE CASCADE,
    relay_team_id      INTEGER REFERENCES relay_team (id) ON DELETE CASCADE,
    seed_mark          INTEGER,
    season_best        INTEGER,
    personal_best      INTEGER,
    out_of_competition INTEGER NOT NULL DEFAULT 0,
    sports_rank        TEXT DEFAULT ''
);

CREATE TABLE relay_member (
    entry_id   INTEGER NOT NULL REFERENCES entry (id) ON DELETE CASCADE,
    leg        INTEGER NOT NULL,
    athlete_id INTEGER NOT NULL REFERENCES athlete (id) ON DELETE CASCADE,
    PRIMARY KEY (entry_id, leg)
);

CREATE TABLE heat (
    id       INTEGER PRIMARY KEY,
    round_id INTEGER NOT NULL REFERENCES round (id) ON DELETE CASCADE,
    number   INTEGER NOT NULL,
    wind     INTEGER
);

CREATE TABLE performance (
    id                  INTEGER PRIMARY KEY,
    round_id            INTEGER NOT NULL REFERENCES round (id) ON DELETE CASCADE,
    entry_id            INTEGER NOT NULL REFERENCES entry (id) ON DELETE CASCADE,
    heat_id             INTEGER REFERENCES heat (id) ON DELETE CASCADE,
    lane                INTEGER,
    mark                INTEGER,
    status              TEXT NOT NULL DEFAULT 'OK',
    status_rule         TEXT DEFAULT '',
    wind                INTEGER,
    reaction_ms         INTEGER,
    heat_place_override INTEGER,
    place_override      INTEGER
);

CREATE TABLE attempt (
    performance_id INTEGER NOT NULL REFERENCES performance (id) ON DELETE CASCADE,
    seq            INTEGER NOT NULL,
    outcome        TEXT NOT NULL,
    mark           INTEGER,
    wind           INTEGER,
    PRIMARY KEY (performance_id, seq)
);

CREATE TABLE height_attempt (
    performance_id INTEGER NOT NULL REFERENCES performance (id) ON DELETE CASCADE,
    height         INTEGER NOT NULL,
    attempts       TEXT NOT NULL,
    PRIMARY KEY (performance_id, height)
);

CREATE TABLE split (
    performance_id INTEGER NOT NULL REFERENCES performance (id) ON DELETE CASCADE,
    seq            INTEGER NOT NULL,
    ms             INTEGER NOT NULL,
    PRIMARY KEY (performance_id, seq)
);

-- Журнал отката (UndoLog): действия, их шаги (обратные SQL) и номер записываемого действия.
CREATE TABLE undo_action (
    id          INTEGER PRIMARY KEY,
    kind        TEXT NOT NULL,
    description TEXT,
    created_at  TEXT
);

CREATE TABLE undo_step (
    seq       INTEGER PRIMARY KEY AUTOINCREMENT,
    action_id INTEGER NOT NULL REFERENCES undo_action (id) ON DELETE CASCADE,
    sql       TEXT NOT NULL
);

CREATE TABLE undo_state (
    id        INTEGER PRIMARY KEY,
    recording INTEGER
);
INSERT INTO undo_state (id, recording) VALUES (1, NULL);
