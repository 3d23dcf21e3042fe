-- TallaVel's database at DatabaseVersion 18, in place of the Jet file it shipped as.
-- Make the database file from it with: sqlite3 TallaVel.mdb < TallaVel.sql

create table Param(
	Name varchar(255) not null collate nocase primary key,
	Value text
);

create table Server(
	ServerID integer primary key autoincrement,
	Name varchar(255) not null collate nocase unique,
	State int not null,
	ISOPath text,
	Login varchar(40),
	Domain varchar(40),
	Pass varchar(250)
);

create table VirtualMachine(
	VirtualMachineID integer primary key autoincrement,
	ServerID int not null references Server( ServerID ) on delete cascade,
	Name varchar(255) not null,
	State int not null,
	ConfigID varchar(80) not null collate nocase,
	Notes text,
	Undoable bit not null default 0,
	ISOImage varchar(250) not null default '',
	RAM int not null default 0
);

create table BusinessView(
	BusinessViewID integer primary key autoincrement,
	Name varchar(80) not null collate nocase unique
);

create table BusinessViewMachine(
	BusinessViewMachineID integer primary key autoincrement,
	BusinessViewID int not null references BusinessView( BusinessViewID ) on delete cascade,
	VirtualMachineID int not null references VirtualMachine( VirtualMachineID ) on delete cascade,
	unique( BusinessViewID, VirtualMachineID )
);

insert into Param( Name, Value ) values( 'DatabaseVersion', '18' );
insert into Param( Name, Value ) values( 'AutoUpdate', '1' );
insert into Param( Name, Value ) values( 'ISOPath', 'C:\Program Files\Microsoft Virtual Server\Virtual Machine Additions' );
insert into Param( Name, Value ) values( 'WriteCheck', '1' );
insert into Param( Name, Value ) values( 'License', '' );
insert into Param( Name, Value ) values( 'Login', '' );
insert into Param( Name, Value ) values( 'Password', '' );
insert into Param( Name, Value ) values( 'Domain', '' );
insert into Param( Name, Value ) values( 'LibPath', '' );
