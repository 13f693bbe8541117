-- WelteLio database (SQL Server). Readers that use "select *" fix some column positions:
-- tusername.queryrole is column 6, viewrmk.turnno column 6, viewset.jobtype column 1 and
-- viewset.typecode column 4; row i of D<bill> describes column i of T<bill>.
create table wflowbase (flowname nvarchar(50) not null, isused int);
create table workflow (flowname nvarchar(50), state nvarchar(50), ifyes nvarchar(50), ifno nvarchar(50), ifyesdes nvarchar(50), ifnodes nvarchar(50), yesintend int, nointend int, tagtype int, ifyessql nvarchar(500), ifnosql nvarchar(500));
create table role (roleid int, flowname nvarchar(50), state nvarchar(50), role nvarchar(50), roletype int, leadertype int);
create table stuff (flowname nvarchar(50), role nvarchar(50), member nvarchar(50), sortid int, endtag int, department nvarchar(200), conttype nvarchar(200));
create table authorize (id int IDENTITY(1,1), flowname nvarchar(50), username nvarchar(50), operator nvarchar(50), role nvarchar(50));
create table queryrole (queryrole nvarchar(50), queryweight nvarchar(10));
create table tusername (username nvarchar(50), password nvarchar(50), department nvarchar(50), realname nvarchar(50), duty nvarchar(50), phone nvarchar(50), queryrole nvarchar(50));
create table tcontbase (id int IDENTITY(1,1), contno nvarchar(20), contname nvarchar(200), conttype nvarchar(50), curstate nvarchar(50), draftby nvarchar(50), drawtime datetime, department nvarchar(50), diskaddress varbinary(max), vtsfilepath nvarchar(255), hastmplate nvarchar(10), flowname nvarchar(50), billdtname nvarchar(50), appfile1 varbinary(max), aborted nvarchar(10), vilidcontno nvarchar(50));
create table tworkrec (contno nvarchar(20), contname nvarchar(200), conttype nvarchar(50), ssbm nvarchar(50), logintime nvarchar(30), submittime nvarchar(30), conductor nvarchar(50), viewres nvarchar(10), rolename nvarchar(50), statename nvarchar(50), flowname nvarchar(50), drawername nvarchar(50), operator nvarchar(50));
create table viewrmk (contno nvarchar(20), viewstate nvarchar(50), remark nvarchar(2000), author nvarchar(50), logintime nvarchar(30), submittime nvarchar(30), turnno int);
create table viewset (viewid int, jobtype nvarchar(50), viewtbl nvarchar(50), remark nvarchar(100), typecode nvarchar(5));
-- Document type 采购合同 (code C): field list Dcght, values Tcght.
create table Dcght (fieldid int, FieldNameE nvarchar(50), FieldNameC nvarchar(50), FieldType nvarchar(20));
create table Tcght (contno nvarchar(20), validno nvarchar(50), contname nvarchar(200), conttype nvarchar(50), amount int, rate float, signdate datetime, partner nvarchar(100));
-- Document type 服务合同 (code F): field list Dfwht, values Tfwht.
create table Dfwht (fieldid int, FieldNameE nvarchar(50), FieldNameC nvarchar(50), FieldType nvarchar(20));
create table Tfwht (contno nvarchar(20), validno nvarchar(50), contname nvarchar(200), conttype nvarchar(50), period int);
