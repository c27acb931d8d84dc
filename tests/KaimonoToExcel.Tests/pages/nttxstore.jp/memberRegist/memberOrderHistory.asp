<!DOCTYPE html><html><head><meta charset="utf-8"><title>ご注文履歴</title></head><body>
<h1>過去のご注文一覧</h1><table>
<tr><td>2025/05/20</td><td><a href="memberTyumonMail.asp?OrderNo=51000001">51000001</a></td></tr>
<tr><td>2025/03/15</td><td><a href="memberTyumonMail.asp?OrderNo=51000002">51000002</a></td></tr>
<tr><td>2025/01/25</td><td><a href="memberTyumonMail.asp?OrderNo=51000003">51000003</a></td></tr>
</table>
</body></html>
