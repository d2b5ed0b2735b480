-- The CRM's database: tables, the view vLinkManForSms and the stored procedures, for the SQL
-- Server stand-in's PostgreSQL (names fold to lower case; flags are integers 0/1 like bit).

create table employee (
    emId int generated always as identity primary key,
    epId int not null,
    emName text,
    loginName text unique,
    Birthday timestamp,
    isOp int not null default 1,
    isAdmin int not null default 0,
    id int generated always as (emId) stored,
    Name text generated always as (emName) stored
);

create table role (
    rlId int generated always as identity primary key,
    epId int not null,
    roleName text
);

create table roleUser (
    id int generated always as identity primary key,
    epId int not null,
    emId int not null,
    rlId int not null
);

-- flag: 1 a role's right, 0 an employee's (objectId holds the role or the employee); rightFlag: 1 customers, 2 share (audit),
-- 3 customer access level, 4 object types (rightTypeId holds the objectTypeId).
create table "right" (
    rtId int generated always as identity primary key,
    epId int not null,
    objectId int,
    flag int not null default 1,
    rightFlag int not null,
    rightId int,
    rightTypeId text
);

create table objectType (
    otId int generated always as identity primary key,
    epId int not null,
    objectTypeId text not null,
    otName text,
    otType text
);

create table client (
    clId int generated always as identity primary key,
    epId int not null,
    clName text,
    PostCode text, Address text, Homepage text, Tel text, Fax text, Email text,
    Field1 text, Field2 text, Field3 text, Field4 text, Field5 text, Field6 text,
    Field7 text, Field8 text, Field9 text, Field10 text, Field11 text,
    extField1 text,
    emId int,
    objectTypeId text,
    clTypeId text,
    parentTypeId text,
    child_number int not null default 0,
    child_count int not null default 0
);

-- The fields of a table (coTable) that a company shows; isExt marks its extra columns.
create table constDefineCusSetting (
    id int generated always as identity primary key,
    epId int not null,
    coTable text not null default 'client',
    coTableField text not null,
    isShowInAdd int not null default 0,
    isExt int not null default 0
);

create table rightClient (
    id int generated always as identity primary key,
    epId int not null,
    rlId int not null,
    clId int not null,
    accessLevel int not null
);

create table ObjectsRelation (
    orId int generated always as identity primary key,
    epId int not null,
    objectAId int,
    objectAtype text,
    objectBId int,
    objectBtype text,
    sortNum int not null default 0
);

create table schedule (
    scId int generated always as identity primary key,
    epId int not null,
    createDate timestamp not null default getdate()
);

create table linkman (
    lmId int generated always as identity primary key,
    epId int not null,
    clId int,
    LMName text, Duty text, Sex int, Tel text, Mobile text, Email text, MSN text, QQ text,
    Birthday timestamp,
    Note text,
    CreatorID int
);

create view vLinkManForSms as
    select a.*, b.clName from linkman a left join client b on b.clId = a.clId;

create table NoteInfo (
    nId int generated always as identity primary key,
    title text,
    content text,
    clId int,
    epId int not null,
    creatorId int,
    createDate timestamp not null default getdate(),
    modifyDate timestamp
);

create table AttachInfo (
    ID int generated always as identity primary key,
    epId int not null,
    createTime timestamp,
    creatorId int,
    CoObj text,
    ObjectTable text,
    CoObjID int,
    fileName text, fileType text, fileSize text, filePath text, contentType text
);

create table Msg (
    epId int not null,
    type text, sourceType text,
    senderId int, senderName text,
    receiverId int not null,
    isMobile int not null default 0,
    isAttach int not null default 0,
    content text
);

create table BBS_Theme (
    ID int generated always as identity primary key,
    Name text
);

create table BBS_Board (
    ID int generated always as identity primary key,
    Name text, ClassID text, ParentID text,
    IsBoard int, Child_number int not null default 0, Child_count int not null default 0, SortNum int,
    Note text, FontColor text, ImgUrl text,
    IsSystem int, IsNewArticle int, Master text, IsExpand int, IsReply int,
    ThemeID int, TypeID int,
    epId int not null
);

create table bbs_right (
    ID int generated always as identity primary key,
    roleId int, boardId int,
    IsReadOnly int, IsReply int, IsAdd int, IsDelete int, IsShowBoard int,
    IsShowTitle int, IsShowAuthor int, IsShowRelation int, IsManager int,
    epId int not null
);

create table BBS_Subject (
    ID int generated always as identity primary key,
    Name text, boardId int, TypeID int, State int not null default 0, CountNum int not null default 0,
    SourceCreatorID int, CreatorID int, CreatorName text,
    CreateTime timestamp not null default getdate(),
    IsLock int not null default 0, IsElite int not null default 0, IsTop int not null default 0,
    ModifyTime timestamp, IP text, ParentID int,
    IsVote int, Result int, VoteOption int, IsVoteEnd int not null default 0,
    IsAttach int, ReplyCount int not null default 0, IsGuest int not null default 0,
    LimitLook int not null default 0, LimitSubject int not null default 0,
    Crypt text, Emotion text, VoteExpried timestamp, anoymouse int not null default 0,
    PubTime timestamp, IsVoteAccess int, IsFocus int not null default 0, IsBook int,
    Content text, customerId int,
    epId int not null
);

create table BBS_Mark (
    ID int generated always as identity primary key,
    SubjectID int, CreatorID int, ObjectTable text, ActionID int,
    epId int not null
);

create table BBS_LimitLook (
    ID int generated always as identity primary key,
    SubjectId int, UserId int,
    epId int not null
);

create table BBS_Vote (
    ID int generated always as identity primary key,
    SubjectID int, OptionTitle text, VoteCount int not null default 0
);

create table BBS_VoteInfo (
    ID int generated always as identity primary key,
    subjectID int, VoterID int
);

create table BBS_VoteAccess (
    ID int generated always as identity primary key,
    subjectID int, VoterID int
);

-- Ids in a comma-separated list ('1,2,' or '1,2').
create function id_list(ids text) returns setof int language sql immutable as $$
    select trim(id)::int from unnest(string_to_array(ids, ',')) id where trim(id) <> ''
$$;

---------------------------------------------------------------- roles

create function spCRM_AddRole(EpID int, RoleName text, out RLID int) language plpgsql as $$
#variable_conflict use_variable
begin
    insert into role as r (epId, roleName) values (EpID, RoleName) returning r.rlId into RLID;
end $$;

-- The role of that name in the company, added when it is not there yet.
create function spCRM_SaveRole(EpID int, RoleName text, out RLID int) language plpgsql as $$
#variable_conflict use_variable
begin
    select r.rlId into RLID from role r where r.epId = EpID and r.roleName = RoleName;
    if RLID is null then
        insert into role as r (epId, roleName) values (EpID, RoleName) returning r.rlId into RLID;
    end if;
end $$;

-- An employee holds one role.
create function spCRM_SaveRoleUser(EpID int, RLID int, EMID int) returns void language plpgsql as $$
#variable_conflict use_variable
begin
    delete from roleUser u where u.epId = EpID and u.emId = EMID;
    insert into roleUser (epId, emId, rlId) values (EpID, EMID, RLID);
end $$;

-- A role (new when p_rlId is 0) with its employee and its share right.
create function spCRM_SaveRoleRight(p_epId int, p_rlId int, p_roleName text, p_emId int, p_isShare int)
    returns void language plpgsql as $$
begin
    if p_rlId = 0 then
        insert into role (epId, roleName) values (p_epId, p_roleName) returning rlId into p_rlId;
    else
        update role set roleName = p_roleName where rlId = p_rlId and epId = p_epId;
    end if;
    if p_emId > 0 then
        perform spCRM_SaveRoleUser(p_epId, p_rlId, p_emId);
    end if;
    delete from "right" where epId = p_epId and objectId = p_rlId and flag = 1 and rightFlag = 2;
    insert into "right" (epId, objectId, flag, rightFlag, rightId) values (p_epId, p_rlId, 1, 2, p_isShare);
end $$;

create function spCRM_SaveEditRoleRight(p_epId int, p_rlId int, p_isShareId int, p_isShare int)
    returns void language plpgsql as $$
begin
    update "right" set rightId = p_isShare
        where rtId = p_isShareId and epId = p_epId and objectId = p_rlId and flag = 1 and rightFlag = 2;
    if not found then
        insert into "right" (epId, objectId, flag, rightFlag, rightId) values (p_epId, p_rlId, 1, 2, p_isShare);
    end if;
end $$;

---------------------------------------------------------------- paging

-- Page PageIndex of PageSize rows of "select returnColumns from tblName strWhere" (strWhere ends
-- in its order by, else fldName orders), and the count of totalStr.
create function spCRM_GetRecordByPageWithOrderby(returnColumns tsql, tblName tsql, strWhere tsql, fldName tsql,
    PageSize int, PageIndex int, totalStr tsql, out total int, out rs refcursor) language plpgsql as $$
declare
    query text := 'select ' || returnColumns || ' from ' || tblName || ' ' || strWhere;
begin
    if position('order by' in lower(strWhere)) = 0 then
        query := query || ' order by ' || fldName;
    end if;
    execute totalStr into total;
    open rs for execute query || ' limit ' || PageSize || ' offset ' || (PageIndex - 1) * PageSize;
end $$;

---------------------------------------------------------------- class ids

-- The next class id under a parent: parent + (100000 + n); for client, also the parent's direct
-- and total child counts.
create function spCRM_GetNewCurrentClassId(p_epId int, p_emId int, p_tableName text, p_parentId text,
    out classId text, out child_count int, out child_number int) language plpgsql as $$
begin
    if lower(p_tableName) = 'client' then
        select coalesce(max(right(c.clTypeId, 6)::int), 100000) + 1, count(*)
            into child_number, child_count
            from client c where c.epId = p_epId and c.emId = p_emId and c.parentTypeId = p_parentId;
        classId := p_parentId || child_number;
        select count(*) into child_number from client c
            where c.epId = p_epId and c.emId = p_emId and c.clTypeId like p_parentId || '_%';
    else
        select coalesce(max(right(b.ClassID, 6)::int), 100000) + 1, count(*) into child_number, child_count
            from BBS_Board b where b.epId = p_epId and b.ParentID = coalesce(p_parentId, '') and b.ClassID <> b.ParentID;
        classId := coalesce(p_parentId, '') || child_number;
        select count(*) into child_number from BBS_Board b where b.epId = p_epId and b.ClassID like coalesce(p_parentId, '') || '_%';
    end if;
end $$;

---------------------------------------------------------------- boards

-- Adds a board, counts it in its parents and makes the view BBS_Subject_<id> of its subjects.
create function spBBS_AddBoard(p_name text, p_classId text, p_parentId text, p_isBoard int, p_child_count int,
    p_child_number int, p_sortNum int, p_note text, p_fontColor text, p_imgUrl text, p_isSystem int,
    p_isNewArticle int, p_master text, p_isExpand int, p_isReply int, p_themeId int, p_typeId int, p_epId int)
    returns int language plpgsql as $$
declare
    new_id int;
begin
    insert into BBS_Board (Name, ClassID, ParentID, IsBoard, Child_count, Child_number, SortNum, Note, FontColor,
        ImgUrl, IsSystem, IsNewArticle, Master, IsExpand, IsReply, ThemeID, TypeID, epId)
    values (p_name, p_classId, coalesce(p_parentId, ''), p_isBoard, coalesce(p_child_count, 0), coalesce(p_child_number, 0),
        p_sortNum, p_note, p_fontColor, p_imgUrl, p_isSystem, p_isNewArticle, p_master, p_isExpand, p_isReply,
        p_themeId, p_typeId, p_epId)
    returning ID into new_id;
    update BBS_Board set Child_count = Child_count + 1 where epId = p_epId and ClassID = p_parentId and ID <> new_id;
    update BBS_Board set Child_number = Child_number + 1
        where epId = p_epId and p_classId like ClassID || '_%' and ID <> new_id;
    execute format('create view %I as select * from BBS_Subject where boardId = %s', 'bbs_subject_' || new_id, new_id);
    return new_id;
end $$;

create function spBBS_UpdateBoard(p_id int, p_name text, p_classId text, p_parentId text, p_isBoard int,
    p_child_number int, p_child_count int, p_sortNum int, p_note text, p_fontColor text, p_imgUrl text,
    p_isSystem int, p_isNewArticle int, p_master text, p_isExpand int, p_isReply int, p_themeId int, p_epId int)
    returns void language sql as $$
    update BBS_Board set Name = p_name, ClassID = p_classId, ParentID = p_parentId, IsBoard = p_isBoard,
        Child_number = coalesce(p_child_number, Child_number), Child_count = coalesce(p_child_count, Child_count),
        SortNum = p_sortNum, Note = p_note, FontColor = p_fontColor, ImgUrl = p_imgUrl, IsSystem = p_isSystem,
        IsNewArticle = p_isNewArticle, Master = p_master, IsExpand = p_isExpand, IsReply = p_isReply, ThemeID = p_themeId
    where ID = p_id and epId = p_epId
$$;

-- Deletes a board with its sub-boards, their subjects, rights and views.
create function spBBS_DeleteBoard(p_epId int, p_boardId int, p_parentId text, p_classId text)
    returns void language plpgsql as $$
declare
    board record;
    removed int := 0;
begin
    for board in select ID from BBS_Board where epId = p_epId and ClassID like p_classId || '%' loop
        delete from BBS_Subject where epId = p_epId and boardId = board.ID;
        delete from bbs_right where epId = p_epId and boardId = board.ID;
        delete from BBS_Board where ID = board.ID;
        execute format('drop view if exists %I', 'bbs_subject_' || board.ID);
        removed := removed + 1;
    end loop;
    update BBS_Board set Child_count = Child_count - 1 where epId = p_epId and ClassID = p_parentId;
    update BBS_Board set Child_number = Child_number - removed where epId = p_epId and p_classId like ClassID || '_%';
end $$;

create function spBBS_SaveMyfavorite(p_epId int, p_emId int, p_objectIds text) returns void language sql as $$
    delete from ObjectsRelation where epId = p_epId and objectAtype = 'bbs' and objectBtype = 'employee' and objectBId = p_emId;
    insert into ObjectsRelation (epId, objectAId, objectAtype, objectBId, objectBtype)
        select p_epId, id, 'bbs', p_emId, 'employee' from id_list(p_objectIds) id;
$$;

-- infos: the favourite board ids in their new order.
create function spBBS_MyfavoriteOrderset(p_emId int, p_infos text) returns void language sql as $$
    update ObjectsRelation r set sortNum = o.n
    from unnest(string_to_array(p_infos, ',')) with ordinality o(id, n)
    where trim(o.id) <> '' and r.objectAId = trim(o.id)::int and r.objectAtype = 'bbs'
      and r.objectBtype = 'employee' and r.objectBId = p_emId;
$$;

create function spBBS_GetRoleRightByBoard(p_epId int, p_boardId int) returns refcursor language plpgsql as $$
declare
    rs refcursor;
begin
    open rs for select r.rlId, r.roleName, b.* from role r
        left join bbs_right b on b.roleId = r.rlId and b.boardId = p_boardId and b.epId = p_epId
        where r.epId = p_epId order by r.rlId;
    return rs;
end $$;

create function spBBS_GetRightByRole(p_epId int, p_rlId int) returns refcursor language plpgsql as $$
declare
    rs refcursor;
begin
    open rs for select a.ID as boardId, a.Name, a.ClassID, b.* from BBS_Board a
        left join bbs_right b on b.boardId = a.ID and b.roleId = p_rlId and b.epId = p_epId
        where a.epId = p_epId order by a.ClassID;
    return rs;
end $$;

-- Updates the rights row p_id of the company.
create function spBBS_UpdateRightByID(p_epId int, p_id int, p_isReadOnly int, p_isReply int, p_isAdd int,
    p_isDelete int, p_isShowBoard int, p_isShowTitle int, p_isShowAuthor int, p_isShowRelation int,
    p_isManager int, p_curEpId int) returns void language sql as $$
    update bbs_right set IsReadOnly = p_isReadOnly, IsReply = p_isReply, IsAdd = p_isAdd, IsDelete = p_isDelete,
        IsShowBoard = p_isShowBoard, IsShowTitle = p_isShowTitle, IsShowAuthor = p_isShowAuthor,
        IsShowRelation = p_isShowRelation, IsManager = p_isManager
    where ID = p_id and epId = p_epId and epId = p_curEpId
$$;

-- Saves the rights row p_id with the role p_newRoleId; a board with no row for it gets one.
create function spBBS_UpdateRightByRole(p_newRoleId int, p_id int, p_boardId int, p_roleId int, p_isReadOnly int,
    p_isReply int, p_isAdd int, p_isDelete int, p_isShowBoard int, p_isShowTitle int, p_isShowAuthor int,
    p_isShowRelation int, p_isManager int, p_epId int) returns void language plpgsql as $$
begin
    update bbs_right set roleId = p_newRoleId, IsReadOnly = p_isReadOnly, IsReply = p_isReply, IsAdd = p_isAdd,
        IsDelete = p_isDelete, IsShowBoard = p_isShowBoard, IsShowTitle = p_isShowTitle, IsShowAuthor = p_isShowAuthor,
        IsShowRelation = p_isShowRelation, IsManager = p_isManager
    where epId = p_epId and boardId = p_boardId and (ID = p_id or roleId = p_roleId);
    if not found then
        insert into bbs_right (roleId, boardId, IsReadOnly, IsReply, IsAdd, IsDelete, IsShowBoard, IsShowTitle,
            IsShowAuthor, IsShowRelation, IsManager, epId)
        values (p_newRoleId, p_boardId, p_isReadOnly, p_isReply, p_isAdd, p_isDelete, p_isShowBoard, p_isShowTitle,
            p_isShowAuthor, p_isShowRelation, p_isManager, p_epId);
    end if;
end $$;

---------------------------------------------------------------- subjects

-- A new subject (p_parentId 0) is its own parent. Vote options are separated by '|'; voters and
-- the users who may look are id lists.
create function spBBS_AddSubject(p_userId int, p_userName text, p_ip text, p_parentId int, p_tableName text,
    p_artic text, p_isBook int, p_pubTime timestamp, p_crypt text, p_content text, p_face text, p_isVote int,
    p_voteResult int, p_optionNum int, p_voteOption text, p_isVoteAccess int, p_votors text, p_voteEnd timestamp,
    p_isAttach int, p_subTypeId int, p_customerId int, p_limitLookStr text, p_boardId int, p_epId int)
    returns int language plpgsql as $$
declare
    new_id int;
begin
    insert into BBS_Subject (Name, boardId, TypeID, SourceCreatorID, CreatorID, CreatorName, ModifyTime, IP, ParentID,
        IsVote, Result, VoteOption, IsAttach, LimitLook, Crypt, Emotion, VoteExpried, PubTime, IsVoteAccess, IsBook,
        Content, customerId, epId)
    values (p_artic, p_boardId, p_subTypeId, p_userId, p_userId, p_userName, getdate(), p_ip, nullif(p_parentId, 0),
        p_isVote, p_voteResult, p_optionNum, p_isAttach, case when coalesce(p_limitLookStr, '') = '' then 0 else 1 end,
        p_crypt, p_face, p_voteEnd, p_pubTime, p_isVoteAccess, p_isBook, p_content, p_customerId, p_epId)
    returning ID into new_id;
    update BBS_Subject set ParentID = new_id where ID = new_id and ParentID is null;
    if p_isVote = 1 then
        insert into BBS_Vote (SubjectID, OptionTitle)
            select new_id, trim(o) from unnest(string_to_array(p_voteOption, '|')) o where trim(o) <> '';
    end if;
    if p_isVoteAccess = 1 then
        insert into BBS_VoteAccess (subjectID, VoterID) select new_id, id from id_list(p_votors) id;
    end if;
    insert into BBS_LimitLook (SubjectId, UserId, epId) select new_id, id, p_epId from id_list(p_limitLookStr) id;
    return new_id;
end $$;

create function spBBS_UpDateSubject(p_tableName text, p_objectId int, p_artic text, p_userId int, p_isBook int,
    p_crypt text, p_content text, p_face text, p_subTypeId int, p_limitLookStr text, p_isAttach int, p_epId int)
    returns void language sql as $$
    update BBS_Subject set Name = p_artic, IsBook = p_isBook, Crypt = p_crypt, Content = p_content, Emotion = p_face,
        TypeID = p_subTypeId, IsAttach = p_isAttach, ModifyTime = getdate(),
        LimitLook = case when coalesce(p_limitLookStr, '') = '' then 0 else 1 end
    where ID = p_objectId and epId = p_epId;
    delete from BBS_LimitLook where SubjectId = p_objectId and epId = p_epId;
    insert into BBS_LimitLook (SubjectId, UserId, epId) select p_objectId, id, p_epId from id_list(p_limitLookStr) id;
$$;

create function spBBS_DeleteSubject(p_tableName text, p_id int, p_isVote int, p_isVoteAccess int, p_epId int)
    returns void language plpgsql as $$
begin
    if not exists (select 1 from BBS_Subject where ID = p_id and epId = p_epId) then
        return;
    end if;
    delete from BBS_Subject where ID = p_id and epId = p_epId;
    delete from BBS_Mark where SubjectID = p_id and epId = p_epId;
    delete from BBS_LimitLook where SubjectId = p_id and epId = p_epId;
    if p_isVote = 1 then
        delete from BBS_Vote where SubjectID = p_id;
        delete from BBS_VoteInfo where subjectID = p_id;
    end if;
    if p_isVoteAccess = 1 then
        delete from BBS_VoteAccess where subjectID = p_id;
    end if;
end $$;

-- p_statusArg 1 marks the subject with the action, 0 takes the mark away.
create function spBBS_SubjectSetPrivateStatus(p_creatorId int, p_subjectId int, p_actionId int, p_tableName text,
    p_statusArg text, p_epId int) returns void language plpgsql as $$
begin
    delete from BBS_Mark where SubjectID = p_subjectId and CreatorID = p_creatorId and ObjectTable = p_tableName
        and ActionID = p_actionId and epId = p_epId;
    if p_statusArg = '1' then
        insert into BBS_Mark (SubjectID, CreatorID, ObjectTable, ActionID, epId)
            values (p_subjectId, p_creatorId, p_tableName, p_actionId, p_epId);
    end if;
end $$;

create function spBBS_Subject_ClickCount_Add(p_tableName text, p_subjectId int, p_readerId int, p_epId int)
    returns void language sql as $$
    update BBS_Subject set CountNum = CountNum + 1 where ID = p_subjectId and epId = p_epId
$$;

create function spBBS_PutVote(p_subjectId int, p_voterId int, p_voteIds text) returns void language sql as $$
    update BBS_Vote set VoteCount = VoteCount + 1 where SubjectID = p_subjectId and ID in (select id from id_list(p_voteIds) id);
    insert into BBS_VoteInfo (subjectID, VoterID) values (p_subjectId, p_voterId);
$$;

---------------------------------------------------------------- customers

-- Deletes a customer of the company; ErrCode -1 when there is no such customer.
create function spCRM_DeleteCustomer(epId int, clId int, out ErrCode int, out chvErrMsg text) language plpgsql as $$
#variable_conflict use_variable
begin
    delete from client c where c.clId = clId and c.epId = epId;
    if found then
        ErrCode := 0;
        chvErrMsg := '';
    else
        ErrCode := -1;
        chvErrMsg := '客户不存在';
    end if;
end $$;

create function spCRM_BatchDeleteCustomer(epId int, clIds text, out ErrCode int, out chvErrMsg text) language plpgsql as $$
#variable_conflict use_variable
declare
    id int;
begin
    ErrCode := 0;
    chvErrMsg := '';
    for id in select * from id_list(clIds) loop
        select d.ErrCode, d.chvErrMsg into ErrCode, chvErrMsg from spCRM_DeleteCustomer(epId, id) d;
        exit when ErrCode = -1;
    end loop;
end $$;

-- Watches the customer, or stops watching it: ErrCode 1 watched now, 0 not.
create function spCRM_CustomerSetWatch(epId int, emId int, clId int, out ErrCode int) language plpgsql as $$
#variable_conflict use_variable
begin
    delete from ObjectsRelation o where o.epId = epId and o.objectAtype = 'watcherId' and o.objectAId = emId
        and o.objectBtype = 'client' and o.objectBId = clId;
    if found then
        ErrCode := 0;
    else
        insert into ObjectsRelation (epId, objectAId, objectAtype, objectBId, objectBtype)
            values (epId, emId, 'watcherId', clId, 'client');
        ErrCode := 1;
    end if;
end $$;

create function spCRM_SaveCustomerRight(epId int, clIds text, rlId int, accessLevel int) returns void language plpgsql as $$
#variable_conflict use_variable
begin
    delete from rightClient r where r.epId = epId and r.rlId = rlId and r.clId in (select id from id_list(clIds) id);
    insert into rightClient (epId, rlId, clId, accessLevel) select epId, rlId, id, accessLevel from id_list(clIds) id;
end $$;

create function spTest(out total int, out rs refcursor) language plpgsql as $$
begin
    select count(*) into total from client;
    open rs for select clId, clName from client order by clId;
end $$;

-- Reads the sheet of the file in the upload folder (crm.upload_path) into the table p_tmpTable,
-- then adds its rows as customers of the company, owned by p_emId (the trial holds 50 a company).
create function spCRM_ImportExcelByCustomer(p_emId int, p_epId int, p_tmpTable text, p_fileName text, p_sheetName text)
    returns void language plpgsql as $$
begin
    execute format('drop table if exists %I', lower(p_tmpTable));
    execute format('create temp table %I as select r->>''名称'' as 名称, r->>''主页'' as 主页, r->>''地址'' as 地址,'
        ' r->>''邮编'' as 邮编, r->>''电话'' as 电话, r->>''传真'' as 传真, r->>''公司邮箱'' as 公司邮箱, r->>''类型'' as 类型,'
        ' r->>''行业'' as 行业, r->>''地区'' as 地区, r->>''年营业额'' as 年营业额, r->>''公司人数'' as 公司人数,'
        ' r->>''成立时间'' as 成立时间, r->>''备注'' as 备注 from openrowset_excel($1, $2) r', lower(p_tmpTable))
        using current_setting('crm.upload_path') || p_fileName, p_sheetName;
    execute format('insert into client (epId, clName, Homepage, Address, PostCode, Tel, Fax, Email, objectTypeId, Field2,'
        ' Field3, Field6, Field4, Field5, Field11, emId) select $1, t.名称, t.主页, t.地址, t.邮编, t.电话, t.传真, t.公司邮箱,'
        ' (select o.objectTypeId from objectType o where o.epId = $1 and o.otName = t.类型 limit 1), t.行业, t.地区,'
        ' t.年营业额, t.公司人数, t.成立时间, t.备注, $2 from %I t', lower(p_tmpTable)) using p_epId, p_emId;
    if (select count(*) from client where epId = p_epId) > 50 then
        raise exception '试用版只能添加50个客户';
    end if;
end $$;

---------------------------------------------------------------- attachments

create function spCRM_AddAttachInfo(p_epId int, p_createTime timestamp, p_creatorId int, p_coObj text, p_tableName text,
    p_objectId int, p_fileName text, p_fileType text, p_fileSize text, p_filePath text, p_contentType text)
    returns int language sql as $$
    insert into AttachInfo (epId, createTime, creatorId, CoObj, ObjectTable, CoObjID, fileName, fileType, fileSize,
        filePath, contentType)
    values (p_epId, p_createTime, p_creatorId, p_coObj, p_tableName, p_objectId, p_fileName, p_fileType, p_fileSize,
        p_filePath, p_contentType)
    returning ID
$$;

create function spCRM_DeleteAttachments(p_tableName text, p_objectId int, p_epId int) returns void language sql as $$
    delete from AttachInfo where ObjectTable = p_tableName and CoObjID = p_objectId and epId = p_epId
$$;
