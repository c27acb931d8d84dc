<html><head><meta charset="utf-8"></head><body><h1>購入履歴</h1>
<form action="OrderContractList.aspx"><input id="from_year" name="from_year"><input id="from_month" name="from_month"><input id="from_day" name="from_day"><input id="to_year" name="to_year"><input id="to_month" name="to_month"><input id="to_day" name="to_day"><button id="mymenucal_search">検索</button></form>
</body></html>
