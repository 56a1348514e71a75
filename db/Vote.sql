-- The voting site's tables and stored procedures, for MariaDB. Loading it again keeps the rows.
CREATE TABLE IF NOT EXISTS Vote (
    id INT AUTO_INCREMENT PRIMARY KEY,
    question VARCHAR(255) NOT NULL,
    start_date DATETIME NOT NULL,
    end_date DATETIME NOT NULL,
    type INT NOT NULL DEFAULT 0,
    active BOOLEAN NOT NULL DEFAULT FALSE
);

CREATE TABLE IF NOT EXISTS VoteItem (
    id INT AUTO_INCREMENT PRIMARY KEY,
    vote_id INT NOT NULL,
    content VARCHAR(255) NOT NULL,
    count INT NOT NULL DEFAULT 0,
    FOREIGN KEY (vote_id) REFERENCES Vote (id) ON DELETE CASCADE
);

DELIMITER //

CREATE OR REPLACE PROCEDURE GetAllVotes()
    SELECT id, question, start_date, end_date, type, active FROM Vote ORDER BY id//

CREATE OR REPLACE PROCEDURE GetOptions(p_vote_id INT)
BEGIN
    DECLARE total INT;
    SELECT COALESCE(SUM(count), 0) INTO total FROM VoteItem WHERE vote_id = p_vote_id;
    SELECT id, content, count, IF(total = 0, 0, ROUND(count * 100 / total)) AS per
        FROM VoteItem WHERE vote_id = p_vote_id ORDER BY id;
END//

CREATE OR REPLACE PROCEDURE AddVote(p_question VARCHAR(255), p_start_date DATETIME, p_end_date DATETIME,
        p_type INT, p_active BOOLEAN)
    INSERT INTO Vote (question, start_date, end_date, type, active)
        VALUES (p_question, p_start_date, p_end_date, p_type, p_active)//

CREATE OR REPLACE PROCEDURE UpdateVote(p_id INT, p_question VARCHAR(255), p_start_date DATETIME,
        p_end_date DATETIME, p_type INT, p_active BOOLEAN)
    UPDATE Vote SET question = p_question, start_date = p_start_date, end_date = p_end_date,
        type = p_type, active = p_active WHERE id = p_id//

CREATE OR REPLACE PROCEDURE DeleteVote(p_id INT)
    DELETE FROM Vote WHERE id = p_id//

CREATE OR REPLACE PROCEDURE AddOption(p_vote_id INT, p_content VARCHAR(255))
    INSERT INTO VoteItem (vote_id, content) VALUES (p_vote_id, p_content)//

CREATE OR REPLACE PROCEDURE UpdateOption(p_id INT, p_content VARCHAR(255))
    UPDATE VoteItem SET content = p_content WHERE id = p_id//

CREATE OR REPLACE PROCEDURE DeleteOption(p_id INT)
    DELETE FROM VoteItem WHERE id = p_id//

CREATE OR REPLACE PROCEDURE GetActiveVoteID()
BEGIN
    DECLARE vote_id INT;
    SELECT COALESCE(MAX(id), -1) INTO vote_id FROM Vote WHERE active;
    SELECT vote_id;
END//

CREATE OR REPLACE PROCEDURE GetVote(p_id INT)
BEGIN
    DECLARE total INT;
    SELECT COALESCE(SUM(count), 0) INTO total FROM VoteItem WHERE vote_id = p_id;
    SELECT question, start_date, end_date, type, active, total FROM Vote WHERE id = p_id;
END//

CREATE OR REPLACE PROCEDURE GetOtherVotes(p_id INT)
    SELECT id, question FROM Vote WHERE id <> p_id ORDER BY id//

CREATE OR REPLACE PROCEDURE VoteOption(p_id INT)
    UPDATE VoteItem SET count = count + 1 WHERE id = p_id//

DELIMITER ;
