-- Sample data: one active flow whose states, roles and staff reach every routing path.
-- Literals carry no N prefix, like the code's own SQL: the database has a Chinese collation.
-- Every account's password is 123, kept as a salted PBKDF2 hash (PubRule.HashPassword).
insert into wflowbase (flowname, isused) values ('文件审批', 1), ('旧流程', 0);

-- tagtype 0 drafting, 1 review, 2 final; intend 1 fixed state, 2 condition, 3 the user picks.
insert into workflow (flowname, state, ifyes, ifno, ifyesdes, ifnodes, yesintend, nointend, tagtype, ifyessql, ifnosql) values
('文件审批', '起草', '部门审核', '', '提交', '', 1, 1, 0, '', ''),
('文件审批', '会稿', '部门审核', '', '提交', '', 1, 1, 0, '', ''),
('文件审批', '部门审核', '', '起草', '同意', '退回', 2, 1, 1, 'amount>10000@领导会签;*@专家评审;', ''),
('文件审批', '专家评审', '类型审核', '', '通过', '另选', 1, 3, 1, '', ''),
('文件审批', '类型审核', '', '', '另选', '退回', 3, 2, 1, '', 'amount>''50000''@起草;*@部门审核;'),
('文件审批', '领导会签', '定稿', '起草', '批准', '否决', 1, 1, 1, '', ''),
('文件审批', '定稿', '', '', '', '', 1, 1, 2, '', '');

-- roletype 1 sequential by sortid, 2 all staff, 3 by department, 4 by type, 5 the drafter (by department and type);
-- leadertype 2 waits for the role's other members on yes, 3 on no.
insert into role (roleid, flowname, state, role, roletype, leadertype) values
(1, '文件审批', '起草', '起草人', 5, 0),
(2, '文件审批', '会稿', '会稿人', 1, 0),
(3, '文件审批', '部门审核', '部门审核员', 3, 0),
(4, '文件审批', '专家评审', '专家', 1, 0),
(5, '文件审批', '类型审核', '类型审核员', 4, 3),
(6, '文件审批', '领导会签', '领导', 2, 2),
(7, '文件审批', '领导会签', '秘书组', 2, 0),
(8, '文件审批', '定稿', '定稿员', 2, 0);

-- endtag 1 marks a person; otherwise member names a sub-role.
insert into stuff (flowname, role, member, sortid, endtag, department, conttype) values
('文件审批', '起草人', 'drafter1', 1, 1, '技术部;', '采购合同;服务合同;'),
('文件审批', '起草人', 'drafter2', 2, 1, '财务部;', '采购合同;服务合同;'),
('文件审批', '起草人', 'dinggao1', 3, 1, '办公室;', '采购合同;服务合同;'),
('文件审批', '会稿人', 'huigao1', 1, 1, '技术部;', ''),
('文件审批', '会稿人', 'huigao2', 2, 1, '技术部;', ''),
('文件审批', '部门审核员', 'shenhe1', 1, 1, '技术部;', ''),
('文件审批', '部门审核员', 'shenhe2', 2, 1, '财务部;', ''),
('文件审批', '专家', 'zhuanjia1', 1, 1, '', ''),
('文件审批', '专家', 'zhuanjia2', 2, 1, '', ''),
('文件审批', '类型审核员', 'leixing1', 1, 1, '', '采购合同;'),
('文件审批', '类型审核员', 'leixing2', 2, 1, '', '采购合同;服务合同;'),
('文件审批', '领导', 'lingdao1', 1, 1, '', ''),
('文件审批', '领导', 'lingdao2', 2, 1, '', ''),
('文件审批', '领导', '秘书组', 3, 0, '', ''),
('文件审批', '秘书组', 'mishu1', 1, 1, '', ''),
('文件审批', '定稿员', 'dinggao1', 1, 1, '', '');

insert into queryrole (queryrole, queryweight) values ('查阅', 'a'), ('审阅', 'b');

insert into tusername (username, password, department, realname, duty, phone, queryrole) values
('drafter1', 'pbkdf2$P5KUp3MM+70=$xOaFxWv2+N11LVjedOxpKo4DAuM=', '技术部', '起草甲', '工程师', '', null),
('drafter2', 'pbkdf2$22pE36SIgYY=$Qg5oAmpCjL10El73H7ILMV/SkZM=', '财务部', '起草乙', '会计', '', null),
('huigao1', 'pbkdf2$k9tegrycP3w=$B7mjVOaiFjzT+ttXMOnhRKKc2zc=', '技术部', '会稿甲', '工程师', '', null),
('huigao2', 'pbkdf2$O695lWk76Pc=$wC8pZpRMRHJ9bcLxHNSJ5pnjsvM=', '技术部', '会稿乙', '工程师', '', null),
('shenhe1', 'pbkdf2$GJPCtSs3x48=$uCA1fOYPNGhxUPK0I+xc7kqJ9sw=', '技术部', '审核甲', '部长', '', null),
('shenhe2', 'pbkdf2$7vS1YUWYgrI=$2B2mQRf0kTOGTBXs378Axl4mvuo=', '财务部', '审核乙', '部长', '', null),
('zhuanjia1', 'pbkdf2$3RVpvZrygb8=$yQ+W5CelyAdDVMD+iqyUf0x12Z8=', '技术部', '专家甲', '专家', '', null),
('zhuanjia2', 'pbkdf2$pZRfoNKHMb0=$F8SQyIwOc02L7s2j69rjZZjMsSg=', '技术部', '专家乙', '专家', '', '审阅'),
('leixing1', 'pbkdf2$XoYglz8UvBI=$yToTvelJ/JXk83jhUFfgZSnqK38=', '财务部', '类型甲', '主管', '', null),
('leixing2', 'pbkdf2$KZIogg9QYbg=$yZxxgiC3vbpaMHaVz1q+PBMt04Q=', '财务部', '类型乙', '主管', '', null),
('lingdao1', 'pbkdf2$22sD2h7aWz0=$p1UOJflzMJjx3YUI8pbzsvUnaOg=', '办公室', '领导甲', '总经理', '', null),
('lingdao2', 'pbkdf2$k95BPFrh3Es=$rMCjCo5JMON6j1DBKMWbpvzLu6Y=', '办公室', '领导乙', '副总经理', '', null),
('mishu1', 'pbkdf2$2fjDg/LndP4=$+QvloUcHVVKFLrq825p+JCsKWQw=', '办公室', '秘书甲', '秘书', '', null),
('dinggao1', 'pbkdf2$oPd/VVZJ2JU=$5lygT4TvAQggseg2UFjFJQeV3Z0=', '办公室', '定稿甲', '文书', '', null),
('chayue1', 'pbkdf2$Bskd5dlNK24=$XWAhZmkqE0qXM5EU8rURUhQQkXo=', '办公室', '查阅甲', '审计', '', '查阅');

insert into viewset (viewid, jobtype, viewtbl, remark, typecode) values
(1, '采购合同', 'cght', '', 'C'),
(2, '服务合同', 'fwht', '', 'F');

-- Rows 0-3 describe contno, validno, contname and conttype; the type's own fields follow.
insert into Dcght (fieldid, FieldNameE, FieldNameC, FieldType) values
(1, 'contno', '评审号', 'nvarchar'),
(2, 'validno', '文件编号', 'nvarchar'),
(3, 'contname', '文件名称', 'nvarchar'),
(4, 'conttype', '文件类型', 'nvarchar'),
(5, 'amount', '金额', 'int'),
(6, 'rate', '税率', 'float'),
(7, 'signdate', '签订日期', 'datetime'),
(8, 'partner', '对方单位', 'nvarchar');

insert into Dfwht (fieldid, FieldNameE, FieldNameC, FieldType) values
(1, 'contno', '评审号', 'nvarchar'),
(2, 'validno', '文件编号', 'nvarchar'),
(3, 'contname', '文件名称', 'nvarchar'),
(4, 'conttype', '文件类型', 'nvarchar'),
(5, 'period', '服务期限（月）', 'int');
