-- word.sdb 的表结构，生成时由 sqlite3 建库并嵌入安装程序
create table settings(id integer primary key autoincrement, key varchar(50) not null unique, value varchar(255), lastdate datetime not null);
insert into settings(key, value, lastdate) values('ot_weburl', '', datetime('now'));
insert into settings(key, value, lastdate) values('ot_forthurl', '', datetime('now'));
insert into settings(key, value, lastdate) values('ot_supeurl', '', datetime('now'));
insert into settings(key, value, lastdate) values('ot_foreignurl', '', datetime('now'));
insert into settings(key, value, lastdate) values('ot_orderurl', '', datetime('now'));
insert into settings(key, value, lastdate) values('ot_updateurl', '', datetime('now'));
create table searchwords(id integer primary key autoincrement, word varchar(100) not null, crdate datetime not null, count integer not null default 0);
create table IgnoreWords(id integer primary key autoincrement, sign varchar(10), word varchar(50) not null);
create table wordline(id integer primary key autoincrement, headword varchar(100) not null, words text not null);
create table foreignLine(id integer primary key autoincrement, headword varchar(100) not null, words text not null);
create table foreignwords(id integer primary key autoincrement, word varchar(100) not null, count integer not null default 0);
