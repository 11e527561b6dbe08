-- word.sdb 的表结构，生成时由 sqlite3 建库并嵌入安装程序
-- 网址指向本机的网站替身 (stubs/wordsite)
create table settings(id integer primary key autoincrement, key varchar(50) not null unique, value varchar(255), lastdate datetime not null);
insert into settings(key, value, lastdate) values('ot_weburl', 'http://127.0.0.1:8090', datetime('now'));
insert into settings(key, value, lastdate) values('ot_forthurl', 'http://127.0.0.1:8090', datetime('now'));
insert into settings(key, value, lastdate) values('ot_supeurl', 'http://127.0.0.1:8090', datetime('now'));
insert into settings(key, value, lastdate) values('ot_foreignurl', 'http://127.0.0.1:8090', datetime('now'));
insert into settings(key, value, lastdate) values('ot_orderurl', 'http://127.0.0.1:8090', datetime('now'));
insert into settings(key, value, lastdate) values('ot_updateurl', 'http://127.0.0.1:8090', datetime('now'));
create table searchwords(id integer primary key autoincrement, word varchar(100) not null, crdate datetime not null, count integer not null default 0);
create table IgnoreWords(id integer primary key autoincrement, sign varchar(10), word varchar(50) not null);
create table wordline(id integer primary key autoincrement, headword varchar(100) not null, words text not null);
create table foreignLine(id integer primary key autoincrement, headword varchar(100) not null, words text not null);
create table foreignwords(id integer primary key autoincrement, word varchar(100) not null, count integer not null default 0);
